// Jobs 18-22 (start a round, shoot, weapons, enemies attack, NPC allies), run through the scenes the example builds, and the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
	/// <summary>
	/// Skips those at zero health, so a dying enemy is never picked.
	/// </summary>
	static EnemyCharacter Enemy(string name) { return Harness.Enemies.FirstOrDefault(e => e.Name == name && e.Health > 0); }

	[Fact]
	public void Job18_StartRound_ReadsThePlayerBuildsTheBarAndEveryEnemyKindSpawnsAndMoves()
	{
		// Thirteen ids in three waves. The high health keeps the farmer alive through 7 s of
		// attacks.
		MainChar farmer = Harness.Round("1_2_3_4_5_6_7,9_11_12_14,8_13", "UPDATE Player SET total_health = 1000;");
		Assert.Equal(1000, farmer.TotalHealth);
		Assert.Equal(13, EnemyManager.Instance.TotalEnemy);
		var first = new Dictionary<EnemyCharacter, Vector3>();
		// Steps at 30 frames a second and records where each enemy was first seen.
		for (float t = 0; t < 7; t += 1f / 30)
		{
			foreach (EnemyCharacter e in Harness.Enemies.Where(e => !first.ContainsKey(e))) first[e] = e.transform.position;
			Engine.Step();
		}
		string[] kinds = Harness.Query("SELECT group_concat(Name, ' ') FROM Enemy").Split(' ');
		// Thirteen spawns equal to the Enemy table's names means each kind spawned exactly once.
		Assert.Equal(kinds.OrderBy(n => n), first.Keys.Select(e => e.Name).OrderBy(n => n));
		Assert.All(first, p => Assert.True(p.Value.x > 7.5f && Vector3.Distance(p.Key.transform.position, p.Value) > 1, p.Key.Name + " came at " + p.Value)); // from the right
		Assert.True(farmer.TotalHealth < 1000); // the shooters hit from afar
		Assert.Equal("9999 3 3", string.Join(" ", new[] { "base_1/Shotgun", "secondary_base_1/Penguin", "secondary_base_2/Kamikaze Bee" }.Select(p => Harness.Text("Game/Field/WeaponsUI/" + p))));
		Assert.Equal("2000", Harness.Text("HudUI/HudPanel/Coins"));
	}

	[Fact]
	public void Job19_ASniperRayAndShotgunPelletsKill_CoinsKillsAndAmmoCounted_OutOfAmmoTheShotgun()
	{
		// The walker carries the give-away -2 with count 2. After a 2 s wait a second walker
		// follows.
		MainChar farmer = Harness.Round("1>0|-2|2,-3|2,1", "UPDATE Player SET primary_weapon_2 = 'Sniper', current_weapon = 'Sniper'; UPDATE Weapons SET counts = 1 WHERE name = 'Sniper';");
		Assert.True(Harness.RunUntil(() => Harness.Enemies.Length == 1 && Harness.Enemies[0].transform.position.x < 6, 5));
		Harness.TapAt(Harness.Enemies[0].transform.position); // the ray (12 long) hits at once
		Assert.True(Harness.RunUntil(() => farmer.EnemyKilled == 1, 1));
		// The single Sniper round is spent by the one shot.
		Assert.Equal("0", Harness.Query("SELECT counts FROM Weapons WHERE name = 'Sniper'"));
		// With no Sniper ammo the weapon falls back to the Shotgun, and that choice is saved.
		Assert.True(Harness.RunUntil(() => farmer.CurrentWeapon.Name == "Shotgun", 1));
		Assert.Equal("Shotgun", Harness.Query("SELECT current_weapon FROM Player"));
		GiveAwayWeaponHolder holder = Object.FindObjectOfType<GiveAwayWeaponHolder>(); // the first Walker carried Potions x2
		Harness.TapAt(holder.transform.position);
		// 3 potions to start, plus the 2 the walker carried.
		Assert.Equal(3 + 2, GameData.Instance.Potions);

		Assert.True(Harness.RunUntil(() => Enemy("Walker") != null && Enemy("Walker").transform.position.x < 1, 10)); // near enough for the pellets
		Harness.TapAt(Enemy("Walker").transform.position);
		Assert.True(Harness.RunUntil(() => farmer.EnemyKilled == 2, 1));
		Harness.Run(0.5f);
		// Two walkers at 10 each, and the HUD shows 2000 + 20.
		Assert.Equal(20, farmer.RoundCoins);
		Assert.Equal("2020", Harness.Text("HudUI/HudPanel/Coins"));
	}

	[Fact]
	public void Job20_AnIconSwitchesTheWeapon_ADraggedDrumFallsWhereDroppedAndCountsDown()
	{
		MainChar farmer = Harness.Round("1,-3|9,1", "UPDATE Player SET primary_weapon_2 = 'Handgun', secondary_weapon_3 = 'Drum'; UPDATE Weapons SET counts = 1 WHERE name = 'Drum';");
		Harness.Tap(200, 50);
		Assert.Equal("Handgun", farmer.CurrentWeapon.Name);
		Assert.Equal("Handgun", Harness.Query("SELECT current_weapon FROM Player"));

		Assert.True(Harness.RunUntil(() => Harness.Enemies.Length == 1 && Harness.Enemies[0].transform.position.x < 3, 10));
		// The drop is 1 unit left of the walker, in its path.
		Vector3 drop = Camera.main.WorldToScreenPoint(Harness.Enemies[0].transform.position - new Vector3(1, 0));
		Harness.Drag(600, 50, drop);
		// Matched to 3 decimal places against the world point under the drop.
		Assert.Equal(Camera.main.ScreenToWorldPoint(drop).x, Object.FindObjectOfType<Drum>().transform.position.x, 3);
		Assert.Equal("0", Harness.Query("SELECT counts FROM Weapons WHERE name = 'Drum'"));
		Assert.Equal("0", Harness.Text("Game/Field/WeaponsUI/secondary_base_3/Drum"));
		Assert.True(Harness.RunUntil(() => farmer.EnemyKilled == 1, 3));
		// An empty slot must neither spawn a drum nor go below 0.
		Harness.Drag(600, 50, drop); // an empty one stays in its slot
		Assert.Equal("0", Harness.Query("SELECT counts FROM Weapons WHERE name = 'Drum'"));
		// The first drum is gone after exploding, and no new one appeared.
		Assert.Null(Object.FindObjectOfType<Drum>());
	}

	[Fact]
	public void Job21_ContactAndShotsLowerTheFarmersHealth_TheBossShoots_TheFinalWaveBannerShows()
	{
		var attacks = new List<IEnemyCharacter>();
		// The walker and rope shooter spawn together, then the final wave banner, then the boss.
		MainChar farmer = Harness.Round("1_14,-4,13", "UPDATE Player SET total_health = 1000;");
		EnemyCharacter.EnemyAttack += attacks.Add;
		Assert.True(Harness.RunUntil(() => Harness.Find("FinalWave") != null, 3));
		Assert.True(Harness.RunUntil(() => new[] { "Walker", "RopeShooter", "OctopusBoss" }.All(n => attacks.Any(a => a.Name == n)), 16), string.Join(",", attacks.Select(a => a.Name)));
		Harness.Run(0.5f);
		Assert.InRange(attacks.Count(a => a.Name == "OctopusBoss"), 1, 5); // its first volley: five shotgun bullets, none hitting the others or the boss
		// Every hit on the farmer raises EnemyAttack, so the lost health equals the summed damage.
		Assert.Equal(1000 - attacks.Sum(a => a.Damage), farmer.TotalHealth);
		Image bar = Harness.Find("HudUI/HudPanel/Health/Bar").GetComponent<Image>();
		// The bar fill is the health left over the starting 1000.
		Assert.True(Harness.RunUntil(() => Mathf.Abs(bar.fillAmount - (float)farmer.TotalHealth / 1000) < 1e-4, 1), bar.fillAmount + " " + farmer.TotalHealth);
	}

	[Fact]
	public void Job22_MilkBuysNpcs_TheChickenWalksFightsAndDies_ThePigShoots()
	{
		var npcHits = new List<IEnemyCharacter>();
		var killed = new List<string>();
		// Enemy 3 gets 100 extra health, and the give-away 51 is the Pig's card.
		MainChar farmer = Harness.Round("3>100,-2|51|1");
		NPCCharacter.Hit += (e, npc) => npcHits.Add(e);
		NPCCharacter.Killed += npc => killed.Add(((NPCCharacter)npc).Name);
		string chicken = "NPCHudUI/bottom-layer/CardContainer/Chicken", pig = "NPCHudUI/bottom-layer/CardContainer/Pig";
		Harness.ClickWhenReady("HudUI/HudPanel/Pause", 12); // a pause, then the Pig's card found: the milk still comes one a second
		Harness.ClickWhenReady("Canvas/PauseUI/Resume", 12);
		GiveAwayWeaponHolder card = null;
		Assert.True(Harness.RunUntil(() => (card = Object.FindObjectOfType<GiveAwayWeaponHolder>()) != null, 5));
		Harness.TapAt(card.transform.position);
		Assert.True(Harness.RunUntil(() => !CardFoundHandler.Instance.AnimationRunning, 10));
		Assert.True(Harness.RunUntil(() => Harness.Find(chicken).GetComponent<Button>().interactable, 4));
		Assert.Equal("3/10", Harness.Text("NPCHudUI/bottom-layer/milk/Counter"));
		Harness.Click(chicken);
		Transform npc = Harness.Find("npcHolder/Chicken").transform;
		float x = npc.position.x;
		Harness.Run(0.5f);
		Assert.True(npc.position.x > x);
		Harness.Run(2.5f);
		Assert.Equal("3/10", Harness.Text("NPCHudUI/bottom-layer/milk/Counter")); // 0 after the Chicken, then one a second
		Assert.True(Harness.RunUntil(() => killed.Contains("Chicken"), 10));
		Assert.Contains(npcHits, e => e.Name == "HarrySmall");

		Assert.True(Harness.RunUntil(() => Harness.Find(pig).GetComponent<Button>().interactable, 6));
		Harness.Click(pig);
		var shots = new List<string>();
		Bullet.Hit += (target, weapon) => shots.Add(target.name + " " + weapon.Name);
		Assert.True(Harness.RunUntil(() => shots.Contains("HarrySmall M29"), 10), string.Join(",", shots)); // the Pig's meat is an M29 bullet
	}

	// An NPC stops while any enemy touches it: when one of two dies it fights on against the other, then walks on.
	[Fact]
	public void Rule_AnNpcFightsOnWhileAnEnemyStillTouchesIt()
	{
		// Two HarrySmalls with 40 extra health each. The Chicken's health rises from 30 to 300 so
		// it outlives both.
		MainChar farmer = Harness.Round("3_3>40", "UPDATE Npc SET data = replace(data, '\"health\":30', '\"health\":300') WHERE name = 'Chicken';");
		var npcHits = new List<string>();
		NPCCharacter.Hit += (e, npc) => npcHits.Add(e.Name);
		Harness.ClickWhenReady("NPCHudUI/bottom-layer/CardContainer/Chicken", 5);
		Assert.True(Harness.RunUntil(() => farmer.EnemyKilled == 1, 15));
		Assert.NotNull(Enemy("HarrySmall"));
		Transform chicken = Harness.Find("npcHolder/Chicken").transform;
		float x = chicken.position.x;
		int hits = npcHits.Count;
		Harness.Run(1.5f);
		// Held to 2 decimal places: the Chicken must not move while the second enemy is alive.
		Assert.Equal(x, chicken.position.x, 2);
		Assert.True(npcHits.Count > hits);
		Assert.True(Harness.RunUntil(() => farmer.EnemyKilled == 2, 15));
		Harness.Run(0.5f);
		Assert.True(chicken.position.x > x + 0.1f);
	}

	// The boss aims its volleys at the NPC nearest to it, when there is one, rather than at the farmer.
	[Fact]
	public void Rule_TheBossShootsAtTheNearestNpc()
	{
		// The Pig gets 4000 health so it survives 12 s of volleys.
		Harness.Round("13", "UPDATE Npc SET unlocked = 'True', data = replace(data, '\"health\":40', '\"health\":4000') WHERE name = 'Pig';");
		Harness.ClickWhenReady("NPCHudUI/bottom-layer/CardContainer/Pig", 8);
		Transform pig = Harness.Find("npcHolder/Pig").transform;
		float farthest = 99;
		for (float t = 0; t < 12; t += 1f / 30)
		{
			// Tracks the leftmost point any enemy bullet reaches.
			foreach (EnemyBullet b in Object.FindObjectsOfType<EnemyBullet>()) farthest = Mathf.Min(farthest, b.transform.position.x);
			Engine.Step();
		}
		Assert.InRange(farthest, pig.position.x - 3, pig.position.x + 2); // they end at the Pig, not at the farmer (x -5.4)
	}

	// Damage of a hit: the weapon's damage at its current level; the Molotov's spread over its burn steps.
	[Fact]
	public void Rule_DamageByWeaponLevel()
	{
		// The extra 1000 health keeps the walker alive through all six hits.
		Harness.Round("1>1000");
		EnemyCharacter walker = null;
		// Hits are applied only once isImmortal is false, so each one takes health.
		Assert.True(Harness.RunUntil(() => (walker = Enemy("Walker")) != null && !walker.isImmortal, 5));
		foreach (var (weapon, level, damage) in new[] { ("Handgun", 0, 12), ("Handgun", 6, 24), ("Sniper", 3, 55), ("Shotgun", 2, 12), ("Moltov", 0, 4), ("Moltov", 6, 7) })
		{
			Harness.Sql("UPDATE Weapons SET currentLevel = " + level + " WHERE name = '" + weapon + "'");
			// Reloads the weapons so the new currentLevel is the one applied.
			WeaponsManager.Instance.ParseData();
			double health = walker.Health;
			walker.HitEnemy(WeaponsManager.Instance.GetWeaponByName(weapon));
			Assert.Equal(health - damage, walker.Health);
		}
	}

	// LevelData: elements one a second; '_' spawns together; id>extraHealth>version; 0 nothing; -3|s waits s seconds;
	// -2|id|count a give-away; -1 waits until all are dead; -4 the final wave; -5 the coin pouch.
	[Fact]
	public void Rule_TheWaveGrammarOfLevelData()
	{
		Harness.Round("1>10_2,0,-3|2,-2|-1|5,-1,6>0>2,-4,-5");
		// Enemies 1, 2 and 6. The 0, waits, give-away, final wave and pouch are not enemies.
		Assert.Equal(3, EnemyManager.Instance.TotalEnemy);
		Assert.Equal(4, EnemyManager.Instance.Stats.Total);
		// The walker spawns with 20 + 10 = 30, but this sum holds its 20 without the extra 10.
		Assert.Equal(20 + 15 + 40, EnemyManager.Instance.Stats.Health);
		Assert.Equal(10 + 8 + 20, EnemyManager.Instance.Stats.Coins);
		Assert.True(Harness.RunUntil(() => Harness.Enemies.Length == 2, 1));
		// Both parts of the '_' group are out within 1 s.
		Assert.Equal(new[] { 15.0, 30.0 }, Harness.Enemies.Select(e => e.Health).OrderBy(h => h));

		Harness.Run(3.5f); // 0 and the 2 s wait
		Assert.Null(Object.FindObjectOfType<GiveAwayWeaponHolder>());
		// The give-away arrives within the second after the wait.
		Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<GiveAwayWeaponHolder>() != null, 1));
		Harness.Run(3);
		Assert.Null(Enemy("LarvaRider")); // waits until all are dead
		foreach (EnemyCharacter e in Harness.Enemies) e.HitEnemy(WeaponsManager.Instance.GetWeaponByName("Sniper"));
		EnemyCharacter larva = null;
		Assert.True(Harness.RunUntil(() => (larva = Enemy("LarvaRider")) != null, 3));
		// Version 2 shows as "V2_".
		Assert.Equal("V2_", larva.Version);
		Assert.True(Harness.RunUntil(() => Harness.Find("FinalWave") != null, 2));
		Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<CoinPouchHandler>() != null, 2));
	}
}
