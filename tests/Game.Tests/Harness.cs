// Test helper: starts the game as the example does (same scene builders), in a fresh save folder or an existing one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The statics are captured when Harness is first used, before any boot, so they hold the values a
/// new process starts with.
/// </summary>
public static class Harness
{
	// The game's statics as a new process has them: restored at each start, as a restart of the app would.
	static readonly List<KeyValuePair<FieldInfo, object>> statics = typeof(GameData).Assembly.GetTypes()
		.Where(t => !t.IsGenericTypeDefinition)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		.Where(f => !f.IsLiteral && !f.IsInitOnly)
		.Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();

	public static StringWriter Log = new StringWriter();

	public static string NewFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "farmguns-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	// Boots preloader -> splash -> game and runs until RootUI has initialised; returns the save folder.
	public static string Start(string folder = null)
	{
		Engine.Reset();
		// Restored before the scenes are registered and loaded, so the new boot sees none of the
		// previous run's static state.
		foreach (var s in statics) s.Key.SetValue(null, s.Value);
		// Set before any scene loads so the game's database is created in this folder.
		Application.persistentDataPath = folder = folder ?? NewFolder();
		Log = new StringWriter();
		// A new writer per start: Log holds only this boot's output, which the Debug and Analytics
		// stubs write to standard output.
		Console.SetOut(Log);
		Scenes.Register();
		SceneManager.LoadScene("preloader");
		// Up to 30 game seconds for the preloader and splash to reach the game scene with its menu
		// or level map shown.
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "game" && (Find("Canvas/MainMenu") != null || Find("Canvas/LevelSelection") != null), 30), "boot did not reach the game scene:\n" + Log);
		Assert.True(RunUntil(() => Log.ToString().Contains("Analytics: GameScreen"), 10));
		Run(1.5f);
		return folder;
	}

	public static void Run(float seconds) { Engine.Run(seconds); }

	/// <summary>
	/// Steps 1/30 s at a time, so 30 seconds is at most 900 steps; the condition is checked once
	/// more after the last step.
	/// </summary>
	public static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (float t = 0; t < seconds; t += 1f / 30)
		{
			if (condition()) return true;
			Engine.Step();
		}
		return condition();
	}

	public static GameObject Find(string path) { return Program.Find(path); }

	public static void Click(string path)
	{
		GameObject go = Find(path);
		Assert.True(go != null, path + " is not found or inactive");
		Selectable s = go.GetComponent<Selectable>();
		Assert.True(s != null && s.IsInteractable(), path + " is not clickable");
		((IPointerClickHandler)s).OnPointerClick(null);
		// A tenth of a second lets the click's effects run before the caller checks them.
		Engine.Run(0.1f);
	}

	public static void Tap(float x, float y)
	{
		// Press and release fall in separate frames, so the game sees a press and then a release.
		Input.SetMouse(new Vector3(x, y, 0), true);
		Engine.Step();
		Input.SetMouse(new Vector3(x, y, 0), false);
		Engine.Step();
	}

	public static string Text(string path) { return Find(path).GetComponent<Text>().text; }

	public static bool Clickable(string path)
	{
		Selectable s = Find(path)?.GetComponent<Selectable>();
		return s != null && s.IsInteractable();
	}

	public static void ClickWhenReady(string path, float seconds = 10)
	{
		Assert.True(RunUntil(() => Clickable(path), seconds), path + " never became clickable\n" + Log);
		Click(path);
	}

	public static void TapAt(Vector3 world)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		Tap(screen.x, screen.y);
	}

	// A finger's drag from a screen point to another: down, moved there, up, a frame each.
	public static void Drag(float x, float y, Vector3 to)
	{
		foreach (var (px, py, held) in new[] { (x, y, true), (to.x, to.y, true), (to.x, to.y, false) })
		{
			Input.SetMouse(new Vector3(px, py), held);
			Engine.Step();
		}
	}

	public static MainChar Farmer { get { return UnityEngine.Object.FindObjectOfType<MainChar>(); } }

	// The enemies of the round (children of "enemies").
	public static EnemyCharacter[] Enemies { get { return UnityEngine.Object.FindObjectsOfType<EnemyCharacter>().Where(e => e.transform.parent != null && e.transform.parent.name == "enemies").ToArray(); } }

	// Clicks Play on the main menu (at user level 1 it starts node 1) and returns the farmer once the round has one.
	public static MainChar PlayRound()
	{
		ClickWhenReady("Canvas/MainMenu/Play", 12);
		Assert.True(RunUntil(() => Farmer != null, 5), Log.ToString());
		return Farmer;
	}

	// A save past the world-one tutorial (user level 1) plus `sql`: Play starts node 1, its level data replaced by `level` unless null.
	public static MainChar Round(string level = null, string sql = "")
	{
		// `level` must hold no single quote, since it goes straight into the SQL string literal.
		SaveAfterTutorial((level == null ? "" : "UPDATE LevelData SET data = '" + level + "' WHERE node_id = 1;") + sql);
		return PlayRound();
	}

	// The save's database (GameData.DATABASE_NAME in the current folder).
	public static SqliteDatabase Database { get { return new SqliteDatabase(GameData.DATABASE_NAME); } }

	public static void Sql(string sql) { Database.ExecuteNonQuery(sql); }

	// The first value of the first row, as text; from the save's database unless another is given.
	public static string Query(string sql, SqliteDatabase database = null) { return Convert.ToString((database ?? Database).ExecuteQuery(sql).Rows[0].Values.First()); }

	// A save past the world-one tutorial: a new folder booted once (bootedOnce false: only its database, made from the template),
	// the tutorial marked completed plus `sql`, then booted to the main menu; returns the folder.
	public static string SaveAfterTutorial(string sql, bool bootedOnce = true)
	{
		string folder = bootedOnce ? Start() : Application.persistentDataPath = NewFolder();
		Sql("UPDATE GameSettings SET is_world_one_tutorial_completed = 'True';" + sql);
		// Either way the folder is booted again, so the game reads the edited save.
		return Start(folder);
	}
}
