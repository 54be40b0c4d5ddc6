// The scenes the game loads, one builder each, registered with the SceneManager stand-in.
using DragonBones;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		SceneManager.RegisterScene("preloader", () => Add<Preloader>(Scene("Preloader"), "makeInIndia", new Sprite { name = "makeInIndia" }));
		SceneManager.RegisterScene("splash", () =>
		{
			Transform canvas = Scene("Canvas");
			Add<Splash>(canvas, "sceneToLoad", "game", "loadingText", Add<Text>(Inspector.Make("Loading", canvas)), "debugText", Add<Text>(Inspector.Make("Debug", canvas)));
		});
		SceneManager.RegisterScene("game", () => { RoundScene.Build(); MenuScene.Build(); });
		SceneManager.RegisterScene("story", BuildStory);
	}

	static T Add<T>(Object at, params object[] fields) where T : Component
	{
		return Inspector.Add<T>(at is Component c ? c.gameObject : (GameObject)at, fields);
	}

	// A scene's camera and its one root object.
	static Transform Scene(string root)
	{
		MainCamera();
		return Inspector.Make(root).transform;
	}

	// The orthographic camera every scene has: 10 units high, at z -10.
	public static Camera MainCamera()
	{
		GameObject cam = Inspector.Make("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		return Inspector.Add<Camera>(cam, "orthographic", true, "orthographicSize", 5f);
	}

	// The chapter after the world-one tutorial: Story plays it and, at its end, goes on to the game.
	static void BuildStory()
	{
		Transform t = Scene("Story");
		Add<Story>(t, "_armatureComponent", Add<UnityArmatureComponent>(Inspector.Make("Armature", t)), "animationStates", new[] { "chapter_1" }, "animationStatesAudio", new AudioClip[1]);
	}
}
