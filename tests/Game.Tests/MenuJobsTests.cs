// Jobs 2-8 and 28 (database upgrade, level map, settings, daily bonus, timed gift, share, story, world-one tutorial)
// played through the scenes the example builds, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test boots through Harness, which restores the game's statics and points the save at a
/// fresh or given folder, so a test sees only its own save.
/// </summary>
public class MenuJobsTests
{
	/// <summary>
	/// Path prefix of the map's node buttons; Node_n is numbered within the world on show, so
	/// Node_1 in world 2 shows level 17 (see Job3).
	/// </summary>
	const string Map = "Canvas/LevelSelection/Scroll View/Viewport/Content/LevelContainer/";
	const string Play = "Canvas/MainMenu/Play";

	/// <summary>
	/// Penguin count from the Weapons table of the save's database, or of the given one (Job28
	/// passes the tutorial's).
	/// </summary>
	static int Penguins(SqliteDatabase database = null) { return int.Parse(Harness.Query("SELECT counts FROM Weapons WHERE name = 'Penguin'", database)); }

	/// <summary>
	/// SQL that unlocks nodes 1 to level; tests that call ShowMap add it so that Play opens the map
	/// instead of starting node 1 as at user level 1.
	/// </summary>
	static string Unlocked(int level) { return "UPDATE Node SET locked = 'False' WHERE id <= " + level + ";"; }

	/// <summary>
	/// Clicks Play and waits up to 5 seconds for the map; on a save still at user level 1, Play
	/// starts node 1 instead and the wait fails, printing the log.
	/// </summary>
	static void ShowMap()
	{
		Harness.ClickWhenReady(Play);
		Assert.True(Harness.RunUntil(() => Harness.Find("Canvas/LevelSelection") != null, 5), Harness.Log.ToString());
		Harness.Run(1); // the popups it hid finish closing
	}

	// An old save (GameData.OLD_DATABASE_NAMES[0]) and no new one: the template with progress in every table the upgrade copies.
	static string OldSave(out string oldFile)
	{
		// The old file goes into a new folder, so the boot finds an old-name database and no
		// current one.
		string folder = Application.persistentDataPath = Harness.NewFolder();
		// The template's SQL script from streaming assets builds the schema and default rows; the
		// updates then put non-default values in each table the upgrade copies, so a copied value
		// can be told from a template one.
		new SqliteDatabase(GameData.OLD_DATABASE_NAMES[0]).ExecuteNonQuery(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, GameData.DATABASE_NAME + ".sql")) + @"
UPDATE GameSettings SET coins = 12345, potions = 7, is_sound_on = 'False', code_shared = 'True', is_world_one_tutorial_completed = 'True';
UPDATE Player SET total_health = 120, current_weapon = 'Mp5', primary_weapon_2 = 'Mp5', secondary_weapon_2 = NULL;
UPDATE BonusData SET last_login = '2020-01-01', consecutive_days = 4, next_notification = '2020-01-01T00:00:00', notification_seconds = 99;
UPDATE Weapons SET currentLevel = 3, counts = 77 WHERE id = 3;
UPDATE Weapons SET extra = replace(extra, '""current_level"":""0""', '""current_level"":""2""') WHERE id = 1;
INSERT INTO Unlocked_Weapon VALUES (3, 'Mp5');
UPDATE Npc SET level = 2, unlocked = 'True', equipped = 'True' WHERE id = 51;
UPDATE Tutorial SET completed = 'True' WHERE step = 7;
UPDATE Node SET locked = 'False', cleared = 'True', starRating = 3, playCount = 2 WHERE id <= 4;
UPDATE Node SET locked = 'False' WHERE id = 5;");
		oldFile = Path.Combine(folder, GameData.OLD_DATABASE_NAMES[0]);
		return folder;
	}

	[Fact]
	public void Job2_UpgradeCarriesTheOldSaveAndDeletesTheOldFile()
	{
		string oldFile;
		string folder = OldSave(out oldFile);
		Harness.Start(folder);
		Assert.False(File.Exists(oldFile));
		Assert.Equal(12345, GameData.Instance.Coins);
		Assert.False(GameData.Instance.IsSoundOn);
		ShowMap();
		// Nodes 1 to 5 were unlocked in the old save, so node 5 can be clicked and node 6, still
		// locked, cannot.
		Assert.True(Harness.Clickable(Map + "Node_5"));
		Assert.False(Harness.Clickable(Map + "Node_6"));
		// is_sound_on was 'False' in the old save, so the music source never started.
		Assert.False(Harness.Find("SoundManager").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void Job3_LevelMapShowsTheWorldsNodesAndStartsUnlockedOnes()
	{
		// Nodes 1-17 unlocked and 1-16 cleared with two stars; the map then opens on world 2,
		// whose Node_1 is level 17.
		Harness.SaveAfterTutorial(Unlocked(17) + "UPDATE Node SET cleared = 'True', starRating = 2 WHERE id <= 16;", bootedOnce: false);
		ShowMap();
		Assert.Equal("17", Harness.Text(Map + "Node_1/Level"));
		// Node_2 of world 2 is node 18, still locked.
		Assert.False(Harness.Clickable(Map + "Node_2"));
		Assert.False(Harness.Clickable("Canvas/LevelSelection/Worlds/World_3"));
		// Renders a node's three stars as '*' where its Fill is found and '.' where not (Find
		// gives null for missing or inactive objects), e.g. two stars give "**.".
		Func<int, string> stars = n => string.Concat(Enumerable.Range(1, 3).Select(s => Harness.Find(Map + "Node_" + n + "/Stars/Star" + s + "/Fill") != null ? "*" : "."));
		// Node 17 is unlocked but not cleared, so it has no stars.
		Assert.Equal("...", stars(1));

		Harness.Click("Canvas/LevelSelection/Worlds/World_1");
		Assert.Equal("1", Harness.Text(Map + "Node_1/Level"));
		Assert.Equal("**.", stars(1));
		Assert.NotNull(Harness.Find(Map + "Node_4/Briefcase"));
		Assert.Equal("8", Harness.Text(Map + "Node_8/Left/Level"));
		Harness.Click("Canvas/LevelSelection/Worlds/World_2");
		// Back on world 2, Node_1 is level 17 again, with no stars.
		Assert.Equal("...", stars(1));

		// Invoked directly because Harness.Click refuses a button that is not interactable.
		Harness.Find(Map + "Node_2").GetComponent<Button>().onClick.Invoke(); // node 18 is locked: nothing starts
		Harness.Run(0.5f);
		Assert.DoesNotContain("starting round", Harness.Log.ToString());
		Harness.Click("Canvas/LevelSelection/Worlds/World_1");
		// Clicking unlocked node 5 starts its round: selectedLevel becomes 5, the weapons UI
		// appears and the map closes.
		Harness.Click(Map + "Node_5");
		Assert.Contains("starting round of level 5", Harness.Log.ToString());
		Assert.Equal(5, RootUI.selectedLevel);
		Assert.NotNull(Harness.Find("Game/Field/WeaponsUI"));
		Assert.Null(Harness.Find("Canvas/LevelSelection"));
	}

	[Fact]
	public void Job4_SettingsTogglesPersistAndTheSoundManagersObeyThem()
	{
		string folder = Harness.SaveAfterTutorial("", bootedOnce: false);
		Harness.ClickWhenReady(Play); // user level 1: node 1 starts right away
		// With the template's settings the music is playing once the round starts.
		Assert.True(Harness.Find("SoundManager").GetComponent<AudioSource>().isPlaying);
		Harness.ClickWhenReady("HudUI/HudPanel/Pause");
		Harness.ClickWhenReady("Canvas/PauseUI/Settings");
		// Each toggle is clicked once, turning it off; all three flags go false and the music
		// stops at once, not at the next start.
		foreach (string toggle in new[] { "Music", "Sound", "Vibrate" }) Harness.ClickWhenReady("Canvas/GameSettingsUI/" + toggle);
		Assert.False(GameData.Instance.IsSoundOn || GameData.Instance.IsSfxOn || GameData.Instance.IsVibrationOn);
		Assert.False(Harness.Find("SoundManager").GetComponent<AudioSource>().isPlaying);
		Harness.ClickWhenReady("Canvas/GameSettingsUI/Close");

		// Restarting from the same folder proves the three flags were saved: neither sound manager
		// starts in the next round.
		Harness.Start(folder);
		Assert.False(GameData.Instance.IsSoundOn || GameData.Instance.IsSfxOn || GameData.Instance.IsVibrationOn);
		Harness.ClickWhenReady(Play);
		Assert.False(Harness.Find("SoundManager").GetComponent<AudioSource>().isPlaying);
		Assert.False(Harness.Find("SFXManager").GetComponent<AudioSource>().isPlaying);
		Harness.ClickWhenReady("HudUI/HudPanel/Pause");
		Harness.ClickWhenReady("Canvas/PauseUI/Settings");
		// The Music toggle shows the saved off state, and turning it back on restarts the music.
		Assert.False(Harness.Find("Canvas/GameSettingsUI/Music").GetComponent<Toggle>().isOn);
		Harness.ClickWhenReady("Canvas/GameSettingsUI/Music");
		Assert.True(GameData.Instance.IsSoundOn);
		Assert.True(Harness.Find("SoundManager").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void Job5_DailyBonusClaimGrantsTheDaysRewards()
	{
		// Last login yesterday with two consecutive days, so today is day 3 of the run and the
		// bonus shows.
		Harness.SaveAfterTutorial(Unlocked(4) + "UPDATE BonusData SET last_login = '" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "', consecutive_days = 2;", bootedOnce: false);
		int penguins = Penguins();
		ShowMap();
		Assert.Equal("Day 3", Harness.Text("Canvas/DailyBonusUI/Panel/Day"));
		Harness.ClickWhenReady("Canvas/DailyBonusUI/Claim");
		Assert.True(Harness.RunUntil(() => Harness.Find("Canvas/DailyBonusUI") == null, 8));
		// The boot gives 2000 coins (Job8's HUD shows them), and day 3 adds 1500, as the daily
		// coins are 500 times the day; potions and penguins rise by the day's amounts too.
		Assert.Equal(2000 + 1500, GameData.Instance.Coins);
		Assert.Equal(3 + 3, GameData.Instance.Potions);
		Assert.Equal(penguins + 2, Penguins());
	}

	[Fact]
	public void Job6_TimedGiftOpensGrantsTheCoinCardAndRearms()
	{
		Harness.SaveAfterTutorial(Unlocked(4), bootedOnce: false);
		ShowMap();
		Harness.Click("Canvas/LevelSelection/Shop");
		// The gift is ready when its timer label reads Open; a missing timer counts as not open.
		Func<bool> open = () => Harness.Find("Canvas/ShopUI/Equipment/BrifcaseHolder/Timer")?.GetComponent<Text>().text == "Open";
		Assert.True(Harness.RunUntil(open, 5), Harness.Log.ToString());
		Harness.ClickWhenReady("Canvas/ShopUI/Equipment/BrifcaseHolder"); // closed before its card is taken, then opened again
		Assert.True(Harness.RunUntil(() => Harness.Clickable("Canvas/NotificationGift/Card1"), 2));
		Harness.Click("Canvas/NotificationGift/Close");
		// Clearing next_notification makes the gift open again without waiting out its timer.
		Harness.Sql("UPDATE BonusData SET next_notification = NULL");
		Assert.True(Harness.RunUntil(open, 2));
		// Split gives one part more than there are matches of the phrase, so only the difference
		// between two counts is used.
		Func<int> notifications = () => Harness.Log.ToString().Split("your rewards are ready").Length;
		int scheduled = notifications();
		Harness.ClickWhenReady("Canvas/ShopUI/Equipment/BrifcaseHolder");
		// Before a card is taken, only Card1 is there.
		Assert.Null(Harness.Find("Canvas/NotificationGift/Card2"));
		Harness.ClickWhenReady("Canvas/NotificationGift/Card1");
		// 2000 coins from the boot plus 300 from the coin card.
		Assert.Equal(2300, GameData.Instance.Coins);
		Assert.Null(Harness.Find("Canvas/NotificationGift/Card2")); // no ads, no ad card
		Harness.Run(2.5f);
		Assert.Null(Harness.Find("Canvas/NotificationGift"));
		// Taking the card rearms a three-hour timer: after the popup closes the label starts at
		// 02:59, the briefcase cannot be clicked, one more notification is logged and the next
		// time is 2.9 to 3 hours ahead.
		Assert.StartsWith("02:59:", Harness.Text("Canvas/ShopUI/Equipment/BrifcaseHolder/Timer"));
		Assert.False(Harness.Clickable("Canvas/ShopUI/Equipment/BrifcaseHolder"));
		Assert.Equal(scheduled + 1, notifications());
		Assert.InRange(BonusDaysData.Instance.NextNotificationTime, DateTime.Now.AddHours(2.9), DateTime.Now.AddHours(3));
	}

	[Fact]
	public void Job7_ShareGrantsCoinsOnce()
	{
		Harness.SaveAfterTutorial(Unlocked(4), bootedOnce: false);
		ShowMap();
		Harness.Click("Canvas/LevelSelection/Share/WhatsApp");
		// The sharing view closes at once with CLOSED, and the 2000 boot coins rise to 5000; the
		// Share panel is removed from the map afterwards.
		Assert.Equal(5000, GameData.Instance.Coins);
		Assert.True(GameData.Instance.CodeShared);
		Assert.Null(Harness.Find("Canvas/LevelSelection/Share"));
	}

	[Fact]
	public void Job8_StoryPlaysItsChapterMarksTheTutorialDoneAndTheNextStartPlaysLevelOne()
	{
		string folder = Harness.Start();
		SceneManager.LoadScene("story"); // as MainChar does after the tutorial's flashback
		Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "story", 1));
		// Loading the story alone does not set the flag; it is saved by the time the story hands
		// back to the game scene.
		Assert.False(GameData.Instance.IsWorldOneTutorialCompleted);
		// The story plays by itself and must return to the game scene, with Play clickable, within
		// 15 seconds.
		Assert.True(Harness.RunUntil(() => SceneManager.GetActiveScene().name == "game" && Harness.Clickable(Play), 15), Harness.Log.ToString());
		Assert.Equal("True", Harness.Query("SELECT is_world_one_tutorial_completed FROM GameSettings"));

		// A restart from the same folder: Play now starts level 1 from the main database, and the
		// HUD shows the 2000 coins of that save.
		Harness.Start(folder);
		Harness.ClickWhenReady(Play);
		Assert.DoesNotContain("tutorial world", Harness.Log.ToString());
		Assert.Contains("starting round of level 1", Harness.Log.ToString());
		Harness.Run(0.5f);
		Assert.Equal("Level 1", NodesManager.Instance.GetNodeById(1).Title); // the main database, not the tutorial's
		Assert.Equal("2000", Harness.Text("HudUI/HudPanel/Coins"));
	}

	[Fact]
	public void Job28_FirstStartPlaysTheTutorialLevelIntoTheFlashbackAndTheStory()
	{
		Harness.Start();
		Harness.ClickWhenReady(Play);
		Assert.Contains("time to show tutorial world", Harness.Log.ToString());
		// The tutorial world keeps its own database, whose Tutorial rows and Penguin count are
		// read below.
		SqliteDatabase tutorial = new SqliteDatabase(GameData.TUTORIAL_DATABASE_NAME);
		Func<int, bool> done = id => Harness.Query("SELECT completed FROM Tutorial WHERE id = " + id, tutorial) == "True";
		Func<int, bool> overlay = id => Harness.Find("TutorialHandler/Tutorial_" + id) != null;
		// Indexed by tutorial id, so seven entries cover ids up to 6; only 1, 2, 5 and 6 are
		// checked.
		bool[] shown = new bool[7];
		bool dragged = false, flashBack = false, chicken = false;
		var loaded = new List<string>();
		SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
		// Half-second steps for at most 90 seconds, until any scene load is seen; the story is the
		// one expected.
		for (float t = 0; t < 90 && loaded.Count == 0; t += 0.5f)
		{
			// The flags accumulate with |= because each overlay or effect is up only for a while.
			foreach (int id in new[] { 1, 2, 5, 6 }) shown[id] |= overlay(id);
			flashBack |= Harness.Find("Canvas/FlashBack").GetComponent<CanvasGroup>().alpha > 0.9f;
			chicken |= UnityEngine.Object.FindObjectsOfType<NPCCharacter>().Any(n => n.name.StartsWith("Chicken"));
			GiveAwayWeaponHolder gift = UnityEngine.Object.FindObjectOfType<GiveAwayWeaponHolder>();
			CoinPouchHandler pouch = UnityEngine.Object.FindObjectOfType<CoinPouchHandler>();
			// The leftmost enemy whose x is below 8 is the one tapped to shoot.
			EnemyCharacter enemy = UnityEngine.Object.FindObjectsOfType<EnemyCharacter>().Where(e => e.transform.position.x < 8).OrderBy(e => e.transform.position.x).FirstOrDefault();
			// Acts on the overlay that is up: tap the weapon gift for step 5, the coin pouch for
			// step 6, drag once for step 2, and otherwise shoot until step 6 is completed.
			if (gift != null && overlay(5)) Harness.TapAt(gift.transform.position);
			else if (pouch != null && overlay(6)) Harness.TapAt(pouch.transform.position);
			else if (overlay(2) && !dragged)
			{
				dragged = true;
				Vector3 icon = Harness.Find("Game/Field/WeaponsUI/secondary_base_1/Penguin").transform.position;
				// The Tutorial_2 pointer sits half a unit right of and one unit below the Penguin
				// icon, at z -1.
				Assert.True(Vector3.Distance(new Vector3(icon.x + 0.5f, icon.y - 1, -1), Harness.Find("TutorialHandler/Tutorial_2").transform.position) < 0.01f); // it points at the icon
				int penguins = Penguins(tutorial);
				// A drag from screen (400, 50) to (700, 300) deploys one penguin, taking it from
				// the tutorial database's stock, and completes step 2.
				Harness.Drag(400, 50, new Vector3(700, 300));
				Assert.Equal(penguins - 1, Penguins(tutorial));
				Harness.Run(0.1f);
				Assert.True(done(2) && !overlay(2));
			}
			else if (enemy != null && !done(6)) Harness.TapAt(enemy.transform.position); // then the farmer lets them come
			Harness.Run(0.5f);
		}
		// The story is the only scene loaded during the loop.
		Assert.Equal(new[] { "story" }, loaded);
		Assert.True(shown[1] && shown[2] && shown[5] && shown[6] && done(1) && done(5) && done(6));
		Assert.NotEmpty(GameData.Instance.worldOneTutorialSteps); // MainChar.TutotialCountDown deployed secondaries as the farmer got hurt
		Assert.True(chicken);
		Assert.True(flashBack);
	}

	// Rules

	// As the farmer's health falls through its bands, MainChar.TutotialCountDown deploys secondaries without a check: the tutorial holds them all.
	[Fact]
	public void TutorialCountdownDeploysNoMoreSecondariesThanTheTutorialHolds()
	{
		Harness.Start();
		Harness.ClickWhenReady(Play);
		MainChar farmer = Harness.Farmer;
		// Each health value is held for 1.1 seconds so the countdown sees every band; the eleven
		// values end in eleven recorded deployments.
		foreach (double health in new[] { 140, 120, 110, 90, 80, 70, 55, 48, 38, 30, 20 })
		{
			Inspector.Set(farmer, "totalHealth", health);
			Harness.Run(1.1f);
		}
		Assert.Equal(11, GameData.Instance.worldOneTutorialSteps.Count);
		// No secondary's count goes below zero after all the deployments.
		Assert.All(new[] { "Penguin", "Kamikaze Bee", "Elephant" }, w => Assert.True(WeaponsManager.Instance.GetWeaponByName(w).Count >= 0, w));
	}

	[Fact]
	public void UpgradeCopiesEachColumnItReads()
	{
		string oldFile;
		string folder = OldSave(out oldFile);
		SqliteDatabase old = new SqliteDatabase(GameData.OLD_DATABASE_NAMES[0]);
		// The old tables are read before the boot, since the upgrade deletes the old file.
		var before = new[] { "GameSettings", "Player", "BonusData", "Weapons", "Unlocked_Weapon", "Npc", "Tutorial", "Node" }.ToDictionary(t => t, t => old.ExecuteQuery("SELECT * FROM " + t));
		Harness.Start(folder);
		// Reads one value from the upgraded save, with the given WHERE clause.
		Func<string, string, string, string> now = (table, column, where) => Harness.Query("SELECT " + column + " FROM " + table + " WHERE " + where);

		// Every GameSettings column must carry over; Player is compared from its fourth column on,
		// BonusData only in its first three.
		foreach (string column in before["GameSettings"].Columns) Assert.Equal(Convert.ToString(before["GameSettings"].Rows[0][column]), now("GameSettings", column, "1"));
		foreach (string column in before["Player"].Columns.Skip(3)) Assert.Equal(Convert.ToString(before["Player"].Rows[0][column]), now("Player", column, "1"));
		foreach (string column in before["BonusData"].Columns.Take(3)) Assert.Equal(Convert.ToString(before["BonusData"].Rows[0][column]), now("BonusData", column, "1"));
		// notification_seconds is not carried over: the old 99 gives way to 10800 seconds, three
		// hours.
		Assert.Equal("10800", now("BonusData", "notification_seconds", "1"));
		// For keyed tables, each old row's listed columns must equal the new row with the same
		// key; prefixing table and column names the failing cell in the message.
		foreach (var (table, key, columns) in new[] { ("Weapons", "id", "currentLevel,counts"), ("Npc", "id", "level,unlocked,equipped"), ("Tutorial", "step", "completed"), ("Node", "id", "locked,playCount,starRating,cleared") })
			foreach (DataRow row in before[table].Rows)
				foreach (string column in columns.Split(','))
					Assert.Equal(table + column + Convert.ToString(row[column]), table + column + now(table, column, key + " = " + row[key]));
		Assert.Equal(before["Unlocked_Weapon"].Rows.Count - 1, int.Parse(now("Unlocked_Weapon", "count(*)", "1")) - 3); // all but the first row, added to the template's three
		// Weapon 1's JSON extra keeps the old current_level of 2.
		Assert.Contains("\"current_level\":\"2\"", now("Weapons", "extra", "id = 1"));
	}

	[Fact]
	public void UpdateNodeUnlocksTheNextNodeOnlyWhenCleared()
	{
		Harness.Start();
		NodesManager nodes = NodesManager.Instance;
		Func<int, string> row = id => string.Join(",", Harness.Database.ExecuteQuery("SELECT locked, cleared, starRating, playCount FROM Node WHERE id = " + id).Rows[0].Values);
		// A loss on node 1 counts a play but leaves node 2 locked.
		nodes.UpdateNode(1, false, 0);
		Assert.Equal("False,False,0,1", row(1));
		Assert.Equal("True,False,0,0", row(2));
		// A two-star win clears node 1 and unlocks node 2, whose other values stay at zero.
		nodes.UpdateNode(1, true, 2);
		Assert.Equal("False,True,2,2", row(1));
		Assert.Equal("False,False,0,0", row(2));
		nodes.UpdateNode(1, false, 1); // a later loss or a worse win keeps what was earned
		Assert.Equal("False,True,2,3", row(1));
		nodes.UpdateNode(GameData.TOTAL_LEVELS, true, 3); // the last node has no next one
		Assert.Equal("True,True,3,1", row(GameData.TOTAL_LEVELS));
		// The user level follows the two unlocked nodes; the last node, cleared while locked, adds
		// nothing.
		Assert.Equal(2, GameData.Instance.UserLevel);
	}

	[Fact]
	public void BonusDayCountsConsecutiveDays()
	{
		Harness.Start();
		var raised = new List<(int days, int coins)>();
		BonusDaysData.BonusDay += (days, rewards) => raised.Add((days, rewards["Coins"]));
		// last login (days ago, -1: never), consecutive days -> new day?, days raised (0: none), days kept
		foreach (var (ago, count, newDay, raisedDays, kept) in new[] { (-1, 0, true, 0, 1), (0, 3, false, 0, 3), (1, 3, true, 4, 4), (2, 3, true, 1, 1), (1, 9, true, 10, 10) })
		{
			raised.Clear();
			Harness.Sql("UPDATE BonusData SET consecutive_days = " + count + ", last_login = " + (ago < 0 ? "NULL" : "'" + DateTime.Today.AddDays(-ago).ToString("yyyy-MM-dd") + "'"));
			// Initialize returns whether today is a new login day: a login 1 day ago after 3 days
			// raises day 4 with 2000 coins, 2 days ago resets to day 1 with 500, and day 10 gets
			// coins capped at 7 × 500 = 3500; a first login or a same-day one raises nothing.
			Assert.Equal(newDay, BonusDaysData.Instance.Initialize());
			Assert.Equal(raisedDays == 0 ? new (int, int)[0] : new[] { (raisedDays, 500 * Math.Min(raisedDays, 7)) }, raised);
			Assert.Equal(kept.ToString(), Harness.Query("SELECT consecutive_days FROM BonusData"));
		}
	}

	[Fact]
	public void EachRewardKeyIsOneItsReaderGrants()
	{
		Harness.Start();
		Dictionary<string, int> daily = null;
		// Captures the rewards table the daily bonus raises.
		BonusDaysData.BonusDay += (days, rewards) => daily = rewards;
		Harness.Sql("UPDATE BonusData SET consecutive_days = 1, last_login = '" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "'");
		BonusDaysData.Instance.Initialize();
		// FindObjectsOfTypeAll also finds the UIs while they are inactive.
		DailyBonusUI bonusUI = Resources.FindObjectsOfTypeAll<DailyBonusUI>().First();
		NotificationGift gift = Resources.FindObjectsOfTypeAll<NotificationGift>().First();
		// NotificationGift.SaveRewards is not public, so it is called through reflection.
		MethodInfo giftSave = typeof(NotificationGift).GetMethod("SaveRewards", BindingFlags.Instance | BindingFlags.NonPublic);
		// The amount a key should raise: Coins, any key beginning with Potion, or else the weapon
		// of that name.
		Func<string, int> amount = key => key == "Coins" ? GameData.Instance.Coins : key.StartsWith("Potion") ? GameData.Instance.Potions : WeaponsManager.Instance.GetWeaponByName(key).Count;
		var readers = new (Dictionary<string, int> rewards, Action<string, int> save)[]
		{
			(daily, (key, q) => bonusUI.SaveRewards(key, q)),
			(BonusDaysData.Instance.GetNotificationRewards(), (key, q) => giftSave.Invoke(gift, new object[] { key, q })),
		};
		// Each key of both reward tables, saved by its own reader, must raise its amount by
		// exactly its quantity; a failure names the key.
		foreach (var (rewards, save) in readers)
			foreach (var reward in rewards)
			{
				int before = amount(reward.Key);
				save(reward.Key, reward.Value);
				Assert.Equal(reward.Key + (before + reward.Value), reward.Key + amount(reward.Key));
			}
	}
}
