// Jobs 23-27 (pickups, multikill, pause, win, continue or lose), run through the scenes the example builds, and the rules they rest on.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RoundEndTests
{
	/// <summary>
	/// Counts literal, non-overlapping occurrences of logLine in the whole harness log.
	/// Regex.Escape stops characters such as '.' or '|' in a log line from being read as pattern
	/// syntax.
	/// </summary>
	static int Count(string logLine) { return Regex.Matches(Harness.Log.ToString(), Regex.Escape(logLine)).Count; }

	// Health 0 -> after the farmer's fall, the continue popup.
	static void WaitForContinue()
	{
		// Waits up to 20 for the continue popup's Buy button to become clickable. On a timeout,
		// the full log becomes the failure message.
		Assert.True(Harness.RunUntil(() => Harness.Clickable("Canvas/ContinueUI/Buy"), 20), Harness.Log.ToString());
	}

	/// <summary>
	/// The level lists five give-aways in the order Handgun, Health, Potions, Coin, Pig, followed
	/// by the coin pouch. Potions start at 0, so the potion gift can be checked exactly.
	/// </summary>
	[Fact]
	public void Job23_TappedGiveAwaysAndThePouchHandOverAmmoHealthPotionsAnNpcCardAndCoins()
	{
		// a replayed node (cleared): the pouch's coins are halved, once
		MainChar farmer = Harness.Round("-2|2|20,-2|-1|5,-2|-2|2,-2|-3|50,-2|51|1,-5", "UPDATE GameSettings SET potions = 0; UPDATE Node SET cleared = 'True' WHERE id = 1;");
		// Each give-away appears only after the one before it is collected, so the loop finds,
		// taps and checks them one at a time, in level order.
		foreach (string gift in new[] { "Handgun", "Health", "Potions", "Coin", "Pig" })
		{
			GiveAwayWeaponHolder holder = null;
			// The lambda stores the found holder as a side effect so the same instance can be
			// tapped. The gift name is the failure message, which shows which give-away never
			// appeared.
			Assert.True(Harness.RunUntil(() => (holder = Object.FindObjectOfType<GiveAwayWeaponHolder>()) != null, 5), gift);
			Harness.TapAt(holder.transform.position);
			// The log is checked straight after the tap, so collection has to be logged within the
			// tap itself.
			Assert.Contains("give away collected: " + gift, Harness.Log.ToString());
		}
		Assert.Equal("50", Harness.Query("SELECT counts FROM Weapons WHERE name = 'Handgun'"));
		Assert.Equal(105, farmer.TotalHealth);
		Assert.Equal(2, GameData.Instance.Potions);
		// The Coin give-away of 50 arrives as 25 round coins on this cleared node.
		Assert.Equal(25, farmer.RoundCoins);
		Assert.Equal("True", Harness.Query("SELECT unlocked FROM Npc WHERE name = 'Pig'"));
		Assert.Equal("Pig", Harness.Text("CardFoundHandler/Title"));

		CoinPouchHandler pouch = null;
		// The pouch comes after the five gifts. The 2.5 s wait lets it fly into place before it is
		// tapped where it rests.
		Assert.True(Harness.RunUntil(() => (pouch = Object.FindObjectOfType<CoinPouchHandler>()) != null, 15));
		Harness.Run(2.5f); // it flies in from the right
		Harness.TapAt(pouch.transform.position);
		// BonusEarned already includes the 25 from the coin gift. The pouch then adds (10 + r) / 2
		// with r in -5..9, so it adds 2..9 and the total lies in 27..34.
		Assert.InRange(farmer.BonusEarned, 25 + 2, 25 + 9); // node 1: (10 + (-5..9)) / 2
		// Pouch coins count toward both the bonus and the round coins, so the two stay equal.
		Assert.Equal(farmer.BonusEarned, farmer.RoundCoins);
		// The floating message shows only the pouch's own share, which is the bonus minus the
		// earlier 25.
		Assert.Equal((farmer.BonusEarned - 25).ToString(), Object.FindObjectOfType<MessagePool>().GetComponentInChildren<TextMesh>().text);
	}

	// On a node played before, a weapon gift is drawn from the unlocked weapons; a coin gift stays coins.
	[Fact]
	public void Rule_AReplayKeepsACoinGift()
	{
		// The node is cleared and already played once. Its level holds a 50-coin give-away and
		// then a kind-1 enemy.
		MainChar farmer = Harness.Round("-2|-3|50,1", "UPDATE Node SET cleared = 'True', playCount = 1 WHERE id = 1;");
		GiveAwayWeaponHolder holder = null;
		Assert.True(Harness.RunUntil(() => (holder = Object.FindObjectOfType<GiveAwayWeaponHolder>()) != null, 5));
		Harness.TapAt(holder.transform.position);
		// The coin gift still pays 25 here, the same as on a cleared node in Job23.
		Assert.Equal(25, farmer.RoundCoins);
	}

	[Fact]
	public void Job24_AMolotovKillingThreeEnemiesAtOnceGivesTheMultikillBonus()
	{
		// Three kind-1 enemies spawn together. Health 1000 keeps the farmer alive while they
		// gather, and the Molotov sits in the third secondary slot with a single use.
		MainChar farmer = Harness.Round("1_1_1", "UPDATE Player SET secondary_weapon_3 = 'Moltov', total_health = 1000; UPDATE Weapons SET counts = 1 WHERE name = 'Moltov';");
		// Waits until all three enemies have bunched up left of x -4.4, so a single burn reaches
		// every one of them.
		Assert.True(Harness.RunUntil(() => Harness.Enemies.Length == 3 && Harness.Enemies.All(e => e.transform.position.x < -4.4f), 20)); // bunched up at the farmer
		Vector3 drop = Camera.main.WorldToScreenPoint(new Vector3(-4.8f, -1));
		// Drags from screen point (600, 50), the same start point used for the third secondary
		// slot in Job20, to the drop point.
		Harness.Drag(600, 50, drop);
		Assert.True(Harness.RunUntil(() => farmer.EnemyKilled == 3, 6)); // it burns them down together
		Assert.Equal(GameData.Instance.Multikill, farmer.BonusEarned);
		// Each kill pays 10, so three kills give 30, plus the multikill bonus of 50.
		Assert.Equal(30 + 50, farmer.RoundCoins);
		Assert.Equal("0", Harness.Query("SELECT counts FROM Weapons WHERE name = 'Moltov'"));
	}

	[Fact]
	public void Job25_PauseStopsTheGame_ResumeSettingsReplayAndMainMenu()
	{
		MainChar farmer = Harness.Round(null, "UPDATE Node SET cleared = 'True' WHERE id = 1;");
		// Waits until the first enemy has walked past x 7, so it is moving on screen before the
		// pause.
		Assert.True(Harness.RunUntil(() => Harness.Enemies.Length > 0 && Harness.Enemies[0].transform.position.x < 7, 10));
		Transform walker = Harness.Enemies[0].transform;
		Harness.ClickWhenReady("HudUI/HudPanel/Pause", 12);
		Harness.ClickWhenReady("Canvas/PauseUI/Settings", 12);
		// Opening and closing Settings returns to the pause menu, whose Resume button is clicked
		// later.
		Harness.ClickWhenReady("Canvas/GameSettingsUI/Close", 12);
		float x = walker.position.x;
		Harness.Run(2);
		// While paused, the enemy's x does not change over 2 s of stepping.
		Assert.Equal(x, walker.position.x);
		Harness.ClickWhenReady("Canvas/PauseUI/Resume", 12);
		Harness.Run(1);
		// After resuming, the enemy moves more than one unit left within 1 s.
		Assert.True(walker.position.x < x - 1);

		Harness.ClickWhenReady("HudUI/HudPanel/Pause", 12);
		Harness.ClickWhenReady("Canvas/PauseUI/Replay", 12);
		// Replay has finished once a different farmer object exists.
		Assert.True(Harness.RunUntil(() => Harness.Farmer != null && Harness.Farmer != farmer, 3));
		Assert.Equal(2, Count("starting round of level 1"));
		// Unity's == reports a destroyed object as null, so this shows the replay destroyed the
		// old enemy.
		Assert.True(walker == null);
		Harness.Run(1);

		Harness.ClickWhenReady("HudUI/HudPanel/Pause", 12);
		Harness.ClickWhenReady("Canvas/PauseUI/Menu", 12);
		// Menu leaves the round. The main menu's Play becomes clickable and the game field no
		// longer exists.
		Assert.True(Harness.RunUntil(() => Harness.Clickable("Canvas/MainMenu/Play"), 3));
		Assert.Null(Harness.Find("Game/Field"));
	}

	[Fact]
	public void Job26_AllEnemiesDeadWinsTheRound_CoinsCreditedOnce_NodeClearedWithStars_NextNodeUnlocked()
	{
		// node 1: three walkers, 30 coins; the game scene loaded again first, as at the end of the story that follows the tutorial
		Harness.SaveAfterTutorial("");
		SceneManager.LoadScene("story");
		// The scenes are waited for in order: story becomes active first, and only then game.
		foreach (string scene in new[] { "story", "game" }) Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == scene, 20));
		Harness.PlayRound();
		// Every 0.3 s, taps the first enemy once it is on screen (x < 8.5). The loop stops when
		// GameWin appears or after 30 s.
		for (float t = 0; t < 30 && Harness.Find("Canvas/GameWin") == null; t += 0.3f)
		{
			if (Harness.Enemies.Length > 0 && Harness.Enemies[0].transform.position.x < 8.5f) Harness.TapAt(Harness.Enemies[0].transform.position);
			Harness.Run(0.3f);
		}
		// Stars are awarded exactly once for the win.
		Assert.True(Harness.RunUntil(() => Count("got stars") == 1, 5));
		Harness.Run(2); // the totals count up
		// Earning 30 is three walkers at 10 each. Bonus 150 is the top band of
		// Rule_BonusCoinsAndStarsByHealthLeft, and the total is their sum, 180.
		Assert.Equal("30 150 180", string.Join(" ", new[] { "earning", "bonus", "total" }.Select(t => Harness.Text("Canvas/GameWin/" + t + "/Image/Text"))));
		Harness.Click("Canvas/GameWin/Next");
		Harness.Run(1);
		// Next must not award stars a second time.
		Assert.Equal(1, Count("got stars"));
		// The 2000 starting coins plus 30 earned plus the 150 bonus are credited once.
		Assert.Equal(2000 + 30 + 150, GameData.Instance.Coins);
		// Node 1 is stored as cleared with 3 stars, and node 2 is unlocked.
		Assert.Equal("True 3 False", Harness.Query("SELECT cleared || ' ' || starRating FROM Node WHERE id = 1") + " " + Harness.Query("SELECT locked FROM Node WHERE id = 2"));
		Assert.True(Harness.RunUntil(() => Harness.Find("Canvas/LevelSelection/Scroll View/Viewport/Content/LevelContainer/Node_2") != null, 5));
	}

	[Fact]
	public void Job27_ContinueWithPotionsAtTimeScaleZero_TooFewOpenTheMiniShop_TimeoutLoses_Replay()
	{
		// With health 1, the first kind-2 enemy's hit ends the farmer. The '-1' wait keeps the
		// second kind-2 enemy back until the first is dead, and the single potion pays for exactly
		// one continue.
		MainChar farmer = Harness.Round("2,-1,2", "UPDATE Player SET total_health = 1; UPDATE GameSettings SET potions = 1;");
		WaitForContinue();
		// The game stays frozen at time scale 0 while the continue popup is open.
		Assert.Equal(0, Time.timeScale);
		// The first continue costs 2 * 0 + 1 = 1 potion.
		Assert.Equal("1", Harness.Text("Canvas/ContinueUI/Buy/Cost"));
		Assert.Null(Harness.Find("Canvas/ContinueUI/Watch")); // no ads
		Harness.Click("Canvas/ContinueUI/Buy");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0, GameData.Instance.Potions);
		// Continuing spends the one potion, restores time, and returns health to its total of 1.
		Assert.Equal(1, farmer.TotalHealth);

		WaitForContinue();
		// After one attempt, the cost rises to 2 * 1 + 1 = 3.
		Assert.Equal("3", Harness.Text("Canvas/ContinueUI/Buy/Cost"));
		Harness.Click("Canvas/ContinueUI/Buy");
		// Zero potions is fewer than 3, so Buy opens the mini-shop. Closing it lets the timeout
		// lead to the loss.
		Harness.ClickWhenReady("Canvas/MiniShop/Close", 12);
		Assert.True(Harness.RunUntil(() => Count("gameLose level=1") == 1, 8));
		Harness.Click("Canvas/GameLose/Replay");
		// Replay does not log a second loss.
		Assert.Equal(1, Count("gameLose level=1"));
		Assert.Equal(0, GameData.Instance.Potions);
		Assert.Equal(1, Time.timeScale);
		Assert.True(Harness.RunUntil(() => Harness.Farmer != null && Harness.Farmer != farmer, 3));
	}

	/// <summary>
	/// Each band is health-threshold:coins, and stars follow band order: 3 for the first band, 2
	/// for the second, 1 for the third. Health 74 misses 75 but reaches 40, giving 100 coins and 2
	/// stars. Health 39 reaches only 1, giving 50 coins and 1 star. Health 0 is below every band,
	/// giving 0 and 0.
	/// </summary>
	[Theory]
	[InlineData(75, 150, 3)]
	[InlineData(74, 100, 2)]
	[InlineData(40, 100, 2)]
	[InlineData(39, 50, 1)]
	[InlineData(0, 0, 0)]
	public void Rule_BonusCoinsAndStarsByHealthLeft(double health, int coins, int stars)
	{
		Assert.Equal(new Vector2(coins, stars), new RoundEndData("75:150,40:100,1:50").GetBonusCoins(health));
	}

	// The continue costs 2 * attempts + 1 potions: exactly that many continue the round, one less opens the mini-shop.
	[Theory]
	[InlineData(1, 2, false)]
	[InlineData(1, 3, true)]
	[InlineData(2, 5, true)]
	public void Rule_ContinueCostByAttempt(int attempts, int potions, bool continues)
	{
		MainChar farmer = Harness.Round("2", "UPDATE Player SET total_health = 1; UPDATE GameSettings SET potions = " + potions + ";");
		// AttemptCount is set before the death, so the popup prices this attempt.
		farmer.AttemptCount = attempts;
		WaitForContinue();
		Assert.Equal((2 * attempts + 1).ToString(), Harness.Text("Canvas/ContinueUI/Buy/Cost"));
		Harness.Click("Canvas/ContinueUI/Buy");
		// In the cases that continue, potions equal the cost, so paying leaves 0. When the potions
		// fall short, none are spent.
		Assert.Equal(continues ? 0 : potions, GameData.Instance.Potions);
		Assert.Equal(!continues, Harness.Find("Canvas/MiniShop") != null);
	}
}
