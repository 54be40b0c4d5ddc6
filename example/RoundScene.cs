// The gameplay side of scene "game", as its scene file would build it: camera, field, farmer, weapons, enemies, NPCs, HUDs, managers and their prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;
using static Inspector;

public static class RoundScene
{
	static readonly string[] Primary = { "Shotgun", "Handgun", "Mp5", "M29", "GrenadeLauncher", "Sniper" };
	static readonly (string name, Type type)[] Secondary = { ("Penguin", typeof(Penguin)), ("Elephant", typeof(Elephant)), ("Drum", typeof(Drum)), ("Kamikaze Bee", typeof(KamikazeBee)), ("Moltov", typeof(Molotov)) };
	static readonly string[] Npcs = { "Chicken", "Pig" };

	// Project settings, layers: 8 enemies (EnemyCharacter puts a tapped one on 0 for a moment: only then the farmer's and the Pig's shots hit it),
	// the shots, NPCs and give-aways (not stopped by shots), enemy shots (hit the farmer and NPCs only), the farmer.
	const int EnemyLayer = 8, ShotLayer = 9, NpcLayer = 10, GiveAwayLayer = 11, EnemyShotLayer = 12, PlayerLayer = 13;

	static void LayerCollisionMatrix()
	{
		foreach (int l in new[] { EnemyLayer, ShotLayer, NpcLayer, GiveAwayLayer, EnemyShotLayer }) Physics2D.IgnoreLayerCollision(ShotLayer, l);
		foreach (int l in new[] { 0, EnemyLayer, GiveAwayLayer, EnemyShotLayer }) Physics2D.IgnoreLayerCollision(EnemyShotLayer, l);
	}

	// A world object: tag, trigger box, a kinematic body when it moves itself, an armature when it animates.
	static GameObject Thing(Transform parent, string path, string tag, float w, float h, bool body = false, bool armature = false)
	{
		GameObject go = Inspector.Make(path, parent);
		go.tag = tag;
		Add<BoxCollider2D>(go, "size", new Vector2(w, h), "isTrigger", true);
		if (body) Add<Rigidbody2D>(go, "bodyType", RigidbodyType2D.Kinematic, "gravityScale", 0f);
		if (armature) Add<UnityArmatureComponent>(go);
		return go;
	}

	static GameObject Anim(Transform parent, string path)
	{
		GameObject go = Inspector.Make(path, parent);
		Add<UnityArmatureComponent>(go);
		return go;
	}

	// A bullet-like prefab (bullets, grenade, secondary weapons, blast): a body its script moves, tag "weapon".
	static Component Shot(Transform parent, string name, Type type, float mass, float gravity, params object[] fields)
	{
		GameObject go = Thing(parent, name, "weapon", 0.3f, 0.3f, armature: true);
		Add<Rigidbody2D>(go, "mass", mass, "gravityScale", gravity);
		return Add(go, type, fields);
	}

	// An enemy or NPC of a pool (inactive): collider, kinematic body, armature, health bar "Base/Scaler/UI", its class.
	static Component Character(Transform parent, string name, Type type, string tag, params object[] fields)
	{
		GameObject go = Thing(parent, name, tag, 1f, 1.5f, true, true);
		go.SetActive(false);
		go.layer = tag == "enemy" ? EnemyLayer : NpcLayer;
		if (tag == "enemy") go.transform.position = new Vector3(11, 0); // off screen at the right: where the bosses, which keep the pool's x, come in
		Inspector.Make("Base", go.transform).transform.localPosition = new Vector3(0, 1.2f);
		foreach (string p in new[] { "Base", "Base/Scaler/UI" }) Add<SpriteRenderer>(Inspector.Make(p, go.transform));
		Component c = Add(go, type, fields);
		Inspector.Set(c, "_armatureComponent", go.GetComponent<UnityArmatureComponent>());
		return c;
	}

	static Transform Hand(Component c, string name, float x, float y)
	{
		Transform t = Inspector.Make(name, c.transform).transform;
		t.localPosition = new Vector3(x, y);
		return t;
	}

	// A clip of one second (the stand-in plays no sound).
	static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

	static object[] Clips(params string[] fields) { return fields.SelectMany(f => new object[] { f, Clip(f) }).ToArray(); }

	public static void Build()
	{
		LayerCollisionMatrix();
		Camera cam = Scenes.MainCamera();

		Transform bounds = Inspector.Make("Bounds").transform;
		foreach (var (n, x, y, w, h) in new[] { ("Ground", 0f, -6f, 40f, 1f), ("Top", 0f, 7f, 40f, 1f), ("Right", 13f, 0f, 1f, 20f) })
			Thing(bounds, n, "bounds", w, h).transform.position = new Vector3(x, y);

		// Managers that live across scenes (a copy built by a later load destroys itself).
		GameObject sfx = Inspector.Make("SFXManager"), sound = Inspector.Make("SoundManager");
		Add<SFXManager>(sfx, Clips("Shotgun", "Shotgun2", "ShotgunReload", "Handgun", "M29", "M29Reload", "Mp5", "SniperFire", "GranedLauncherFire", "tapSound")
			.Concat(new object[] { "audioSource", Add<AudioSource>(sfx) }).ToArray());
		Add<SoundManager>(sound, Clips("menu", "intense", "breaks", "end", "gameOver")
			.Concat(new object[] { "normal", new[] { Clip("normal_1"), Clip("normal_2") }, "audioSource", Add<AudioSource>(sound) }).ToArray());

		// Enemies: the pool named as the Enemy rows, their shots and effects in "prefabs", the spawned ones under "enemies".
		Transform em = Inspector.Make("EnemyManager").transform, fx = Inspector.Make("prefabs", em, false).transform;
		Add<EnemyManager>(em.gameObject, "enemies", Inspector.Make("enemies", em).transform);
		GameObject shot = Add<SpriteRenderer>(Inspector.Make("EnemyShot", fx)).gameObject;
		Component smoke = Add(Anim(fx, "Smoke"), typeof(ArmatureComponentRemoveScript)), blastFx = Add(Anim(fx, "Blast"), typeof(ArmatureComponentRemoveScript));
		EnemyBullet enemyBullet = Add<EnemyBullet>(Thing(fx, "EnemyBullet", "Untagged", 0.3f, 0.3f));
		Add<Rigidbody2D>(enemyBullet.gameObject, "gravityScale", 0f);
		enemyBullet.gameObject.layer = EnemyShotLayer;
		var pool = new (string name, Type type, Func<Component, object[]> fields)[]
		{
			("Walker", typeof(EnemyCharacter), null), ("Minion", typeof(MinionCharacter), null), ("HarrySmall", typeof(HarrySmall), null),
			("Gunner", typeof(Gunner), e => new object[] { "Bullet", shot }), ("FlyChar", typeof(FlyChar), e => new object[] { "Bullet", shot }),
			("LarvaRider", typeof(LarvaRiderCharacter), e => new object[] { "BlastAnimation", blastFx, "blastState", "Blast", "walkState", "LarvaRider_Walk", "attackState", "LarvaRider_Attack" }),
			("FlyBomb", typeof(FlyBombCharacter), e => new object[] { "blast", blastFx }),
			("FloatingBoss", typeof(FloatingBoss), e => new object[] { "floatState", "FloatingBoss_Float", "AppeareState", "FloatingBoss_Appear" }),
			("Boxi", typeof(BoxiCharacter), null), ("DrillerCar", typeof(DrillerCarCharacter), null),
			("ShieldedDrillerCar", typeof(DrillerCarShieldedCharacter), e => new object[] { "SmokeAnimation", smoke, "refrenceEnemy", em.Find("DrillerCar").GetComponent<EnemyCharacter>() }),
			("OctopusBoss", typeof(OctopusBoss), e => new object[] { "enemyBullet", enemyBullet, "shotgunHand", Hand(e, "shotgunHand", -0.6f, 0.2f), "mp5Hand", Hand(e, "mp5Hand", -0.6f, 0.4f) }),
			("RopeShooter", typeof(RopeShooter), e => new object[] { "Bullet", shot, "hand", Hand(e, "hand", -0.5f, 0.3f) }),
		};
		foreach (var (name, type, fields) in pool)
		{
			Component e = Character(em, name, type, "enemy", "deathState", name + "_Death");
			if (fields != null) Inspector.Fill(e, fields(e));
		}

		// NPCs: the pool named as the Npc rows, spawned under the scene's "npcHolder".
		Transform nm = Inspector.Make("NPCManager").transform;
		Add<NPCManager>(nm.gameObject, "npcHolder", Inspector.Make("npcHolder").transform);
		Bullet meat = (Bullet)Shot(Inspector.Make("prefabs", nm, false).transform, "Bullet", typeof(Bullet), 2f, 0f);
		meat.gameObject.layer = ShotLayer;
		foreach (string npc in Npcs)
		{
			Component c = Character(nm, npc, npc == "Pig" ? typeof(Pig) : typeof(NPCCharacter), "NPC");
			if (c is Pig) Inspector.Fill(c, "BulletRef", meat, "hand", Hand(c, "hand", 0.5f, 0.3f));
		}

		// Prefabs of the round: bullets, secondary weapons, weapon icons, give-aways, coin pouch, effects.
		Transform prefabs = Inspector.Make("RoundPrefabs", null, false).transform;
		Blast blast = (Blast)Shot(prefabs, "Blast", typeof(Blast), 1f, 0f);
		Bullet bullet = (Bullet)Shot(prefabs, "Bullet", typeof(Bullet), 1f, 0f), sniper = (Bullet)Shot(prefabs, "SniperBullet", typeof(Bullet), 2f, 0f);
		Projectile grenade = (Projectile)Shot(prefabs, "Grenade", typeof(Projectile), 1f, 1f, "blast", blast);
		foreach (Component c in new Component[] { bullet, sniper, grenade }) c.gameObject.layer = ShotLayer;
		GameObject[] secondaries = Secondary.Select(w => Shot(prefabs, "Weapons/" + w.name, w.type, 1f, 0f, w.type == typeof(Penguin) ? new object[0] : new object[] { "blast", blast }).gameObject).ToArray();
		List<Transform> icons = Primary.Concat(Secondary.Select(w => w.name)).Select(w =>
		{
			GameObject icon = Inspector.Make("Icons/" + w, prefabs);
			Add<SpriteRenderer>(icon);
			Add<IconDisabledState>(icon);
			CallBackScript callBack = Add<CallBackScript>(icon);
			Add<Button>(icon).onClick.AddListener(() => callBack.OnWeaponIconClick(w));
			if (w == "Shotgun") Inspector.Make("infinite", icon.transform);
			return icon.transform;
		}).ToList();
		List<GiveAwayWeapon> giveAways = new[] { "Health", "Potions", "Coin" }.Concat(Npcs).Concat(Primary).Concat(Secondary.Select(w => w.name))
			.Select(g => Add<GiveAwayWeapon>(Inspector.Make("GiveAways/" + g, prefabs))).ToList();
		GiveAwayWeaponHolder holder = Add<GiveAwayWeaponHolder>(Thing(prefabs, "GiveAwayHolder", "giveaway", 1.2f, 1.2f));
		GameObject pouch = Thing(prefabs, "CoinPouch", "CoinPouch", 1f, 1f, armature: true);
		CoinPouchHandler coinPouch = Add<CoinPouchHandler>(pouch, "coll", pouch.GetComponent<Collider2D>());
		holder.gameObject.layer = pouch.layer = GiveAwayLayer;
		GameObject hit = Add<SpriteRenderer>(Inspector.Make("Hit", prefabs)).gameObject;
		GameObject multikill = Add<MultikillReleaseScript>(Anim(prefabs, "Multikill")).gameObject;
		CallBackScript message = Add<CallBackScript>(Inspector.Make("Message", prefabs));
		Add<TextMesh>(Inspector.Make("Text", message.transform));

		// The farmer (a new copy each round, under the field), at the left facing right.
		GameObject farmer = Thing(prefabs, "MainChar", "Player", 1.5f, 2.5f, true, true);
		farmer.transform.localPosition = new Vector3(-6, -1);
		farmer.layer = PlayerLayer;
		MainChar mainChar = Add<MainChar>(farmer, "BulletRef", bullet, "sniperBulletRef", sniper, "BulletProjectileRef", grenade);
		Inspector.Set(mainChar, "hand", Hand(mainChar, "hand", 1.2f, 0.5f));

		// "Game" starts the rounds; its field, shown during a round, holds the farmer, the weapon slots and what is dropped or given away.
		GameObject game = Inspector.Make("Game"), field = Inspector.Make("Field", game.transform, false);
		Add<GameInit>(game, "mainCharRef", mainChar, "field", field);
		HudUI hud = BuildHud();
		WeaponsUI weapons = Add<WeaponsUI>(Inspector.Make("WeaponsUI", field.transform), "hudUI", hud, "weaponIcons", icons, "giveAwayWeaponHolder", holder,
			"coinPouchHolder", coinPouch, "secondaryWeapons", secondaries, "giveAwayWeapons", giveAways,
			"weaponsContainer", Inspector.Make("Weapons", field.transform).transform, "giveAwayContainers", Inspector.Make("GiveAways", field.transform).transform);
		string[] bases = { "base_1", "base_2", "secondary_base_1", "secondary_base_2", "secondary_base_3" };
		for (int i = 0; i < bases.Length; i++)
		{
			GameObject slot = Thing(weapons.transform, bases[i], "slots", 1.2f, 1.2f);
			slot.transform.position = cam.ScreenToWorldPoint(new Vector3(new[] { 100, 200, 400, 500, 600 }[i], 50, 10));
			Add<Animator>(slot);
			Inspector.Fill(weapons, bases[i], slot.transform, (i < 2 ? "primary_" : "") + bases[i] + "_text", Txt(slot.transform, "Text"));
		}

		BuildNpcHud();
		Add<FinalWave>(Anim(null, "FinalWave"));
		Add<TapObjectPool>(Inspector.Make("TapObjectPool"), "pooledObject", hit, "multikillObject", multikill);
		Add<MessagePool>(Inspector.Make("MessagePool"), "pooledObject", message);
		TutorialHandler tutorials = Add<TutorialHandler>(Inspector.Make("TutorialHandler"));
		foreach (int id in new[] { 1, 2, 5, 6, 7, 8 }) Inspector.Make("Tutorial_" + id, tutorials.transform, false);
		Transform card = Ui(null, "CardFoundHandler").transform;
		Add<CardFoundHandler>(card.gameObject, "panel", Add<CanvasGroup>(card.gameObject), "titleText", Txt(card, "Title", ""),
			"_armatureComponent", Ui<UnityArmatureComponent>(card, "Card"), "cardFoundClip", Clip("cardFound"));
	}

	// HudUI: health, coins, potions, pause, the enemy progress bar, one quiver (6 shells) per primary weapon.
	static HudUI BuildHud()
	{
		Transform t = Ui(null, "HudUI").transform;
		HudUI hud = Add<HudUI>(t.gameObject);
		foreach (string w in Primary)
		{
			QuiverManager q = Ui<QuiverManager>(t, "HudPanel/Quiver/" + w);
			Inspector.Set(q, "quiver", q.transform);
			for (int i = 1; i <= 6; i++) Ui<Animator>(q.transform, "Shell" + i);
		}
		Button pause = Ui<Button>(t, "HudPanel/Pause");
		pause.onClick.AddListener(hud.Pause);
		Inspector.Fill(hud, "HudPanel", Ui<RectTransform>(t, "HudPanel"), "quiver", Ui<RectTransform>(t, "HudPanel/Quiver"), "primaryBase", Ui<RectTransform>(t, "PrimaryBase"),
			"secondaryBase", Ui<RectTransform>(t, "SecondaryBase"), "heroBase", Ui<RectTransform>(t, "HeroBase"), "coinIcon", Ui<RectTransform>(t, "HudPanel/CoinIcon"),
			"potionsIcon", Ui<RectTransform>(t, "HudPanel/PotionsIcon"), "healthBar", Ui<Image>(t, "HudPanel/Health/Bar"), "headIcon", Ui<RectTransform>(t, "HudPanel/Health/Head"),
			"HudEnemy", Ui<RectTransform>(t, "HudEnemy"), "coinsText", Txt(t, "HudPanel/Coins"), "potionsText", Txt(t, "HudPanel/Potions"),
			"puaseButton", pause, "quiversList", new List<QuiverManager>());
		return hud;
	}

	// NPCHudUI: the milk bar and one card per NPC (the script finds both by path).
	static void BuildNpcHud()
	{
		Transform t = Ui(null, "NPCHudUI").transform;
		Ui<Image>(t, "bottom-layer/milk/loading_icon/loading_bar");
		foreach (string npc in Npcs)
			Add<NPCCard>(Ui<Image>(t, "bottom-layer/CardContainer/" + npc).gameObject, "fillImage", Ui<Image>(t, "bottom-layer/CardContainer/" + npc + "/Fill"));
		Add<NPCHudUI>(t.gameObject, "HudPanel", Ui<RectTransform>(t, "bottom-layer"), "counterText", Txt(t, "bottom-layer/milk/Counter"), "cardIcons", new List<NPCCard>());
	}
}

// The weapon icon prefab's disabled state: its sprite is see-through while its Button is not interactable (WeaponsUI drags only opaque icons).
public class IconDisabledState : MonoBehaviour
{
	void LateUpdate()
	{
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, GetComponent<Button>().interactable ? 1f : 0.5f);
	}
}
