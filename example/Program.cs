// The host: points the save folder, registers the scenes, loads "preloader" and runs the player loop on the commands of stdin.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	public static void Main(string[] args)
	{
		// The save folder comes from the first argument, else the FARMGUNS_DATA variable, else a
		// "save" folder beside the program. It is created before the engine reads
		// persistentDataPath.
		string save = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("FARMGUNS_DATA") ?? Path.Combine(AppContext.BaseDirectory, "save");
		Directory.CreateDirectory(save);
		Application.persistentDataPath = save;
		Scenes.Register();
		SceneManager.LoadScene("preloader");
		// One step lets the preloader scene start before the first command is read.
		Engine.Step();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Each line splits into a command and the remainder. An empty line gives command "",
			// which Run accepts without doing anything.
			string[] a = line.Trim().Split(' ', 2);
			if (a[0] == "quit") break;
			// Failures such as a bad number or missing coordinates are logged, so one bad line
			// does not end the loop.
			try { if (!Run(a[0], a.Length > 1 ? a[1].Trim() : "")) Console.WriteLine("unknown command: " + line); }
			catch (Exception e) { Debug.LogException(e); }
			// After every line, including unknown or failed ones, 0.1 seconds of game time pass.
			Engine.Run(0.1f);
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static bool Run(string cmd, string arg)
	{
		string[] p = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (cmd)
		{
			case "": return true;
			case "wait": Engine.Run(F(arg)); return true;
			case "click": Click(arg); return true;
			case "show": Show(arg); return true;
			// A tap presses and releases at the same point, with one engine step after each.
			// "move" behaves exactly like "down".
			case "tap": Mouse(p, true); Mouse(p, false); return true;
			case "down": case "move": Mouse(p, true); return true;
			case "up": Mouse(p, false); return true;
		}
		return false;
	}

	static void Mouse(string[] p, bool held)
	{
		// The first two words are x and y, parsed with the invariant culture so "1.5" works in any
		// locale.
		Input.SetMouse(new Vector3(F(p[0]), F(p[1]), 0), held);
		Engine.Step();
	}

	// The active object at a hierarchy path "Root/Child/...", as a player sees it.
	public static GameObject Find(string path)
	{
		string[] a = path.Split('/', 2);
		// Only active scene roots whose name matches the first path segment are considered. The
		// first one whose remaining path resolves to an active object wins; for example,
		// "Canvas/ShopUI/Coins" looks up "ShopUI/Coins" under Canvas.
		foreach (GameObject root in Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.transform.parent == null && g.name == a[0] && g.activeInHierarchy))
		{
			Transform t = a.Length > 1 ? root.transform.Find(a[1]) : root.transform;
			if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
		}
		return null;
	}

	static void Click(string path)
	{
		GameObject go = Find(path);
		Selectable s = go != null ? go.GetComponent<Selectable>() : null;
		if (s == null) Console.WriteLine("click " + path + ": not found or inactive");
		else if (!s.IsInteractable() || !s.enabled) Console.WriteLine("click " + path + ": not interactable");
		else
		{
			Console.WriteLine("click " + path);
			((IPointerClickHandler)s).OnPointerClick(null);
		}
	}

	static void Show(string path)
	{
		GameObject go = Find(path);
		if (go == null) { Console.WriteLine("show " + path + ": not found or inactive"); return; }
		// Only active Text components in the subtree are printed, each with its full path from its
		// scene root.
		foreach (Text t in go.GetComponentsInChildren<Text>())
			Console.WriteLine(PathOf(t.transform) + ": " + t.text);
	}

	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }
}
