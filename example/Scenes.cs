// The host's part: builds each scene's objects and sets their serialized fields as Unity does from the scene files
// (not written; the art is blank placeholders), and stands in for the player's pointer.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
	// Build index 0 is the opening scene, 1 to 4 the level-select pages, then the levels.
	public const int FirstLevel = 5, LevelCount = 8;

	public static LevelManager Start(string folder)
	{
		Directory.CreateDirectory(folder);
		Engine.Reset();
		Application.persistentDataPath = folder;
		Engine.BuildScene = Build;
		SceneManager.LoadScene(0);
		Engine.Frame();
		return Object.FindObjectOfType<LevelManager>();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; ++i) Engine.Frame();
	}

	public static string Levels(int count) =>
		"[" + string.Join(",", Enumerable.Range(FirstLevel, count).Select(i => "{\"buildIndex\":" + i + "}")) + "]";

	static void Build(int index)
	{
		if (index == 0) Opening();
		else if (index < FirstLevel)
			for (int page = 0; page < 4; ++page) Set(new GameObject("Page " + (page + 1)).AddComponent<LoadLevel>(), "index", page);
		else Level(2 + (index - FirstLevel) % 3);
	}

	static void Opening()
	{
		GameObject manager = new GameObject("LevelManager");
		Animate(manager, "OnAnimationComplete", "LoadOut");
		manager.AddComponent<AudioSource>();
		manager.AddComponent<SoundController>();
		LevelManager levelManager = manager.AddComponent<LevelManager>();
		Set(levelManager, "isMain", true);
		Set(levelManager, "shouldLoadLevels", true);
		Set(levelManager, "SceneSelectsIndexes", new List<int> { 1, 2, 3, 4 });
		Set(levelManager, "levels", Levels(LevelCount));
	}

	static void Level(int par)
	{
		GameObject ball = new GameObject("Ball") { tag = "Player", layer = 8 };
		ball.AddComponent<Rigidbody>().drag = 1;
		ball.AddComponent<Collider>();
		ball.AddComponent<AudioSource>();
		Putt putt = ball.AddComponent<Putt>();
		Set(putt, "layerMask", new LayerMask { value = 1 << 8 });
		Set(putt, "puttSounds", new List<AudioClip> { new AudioClip { name = "putt" } });
		ball.AddComponent<UndoPutt>();

		GameObject hole = new GameObject("Hole") { tag = "GameController" };
		hole.transform.position = new Vector3(0, 0, 6);
		hole.AddComponent<Collider>().isTrigger = true;
		hole.AddComponent<StateController>();
		Set(hole.AddComponent<Score>(), "targetScore", par);

		GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.transform.position = new Vector3(0, 5, -8);
		camera.transform.eulerAngles = new Vector3(30, 0, 0);
		camera.AddComponent<Camera>();
		camera.AddComponent<FollowCamera>();
		Set(new GameObject("Background").AddComponent<RotateCamera>(), "speed", 10f);

		GameObject windmill = new GameObject("Windmill");
		windmill.transform.position = new Vector3(3, 0, 3);
		windmill.AddComponent<Rigidbody>();
		Rotatable rotatable = windmill.AddComponent<Rotatable>();
		Set(rotatable, "Velocity", new Vector3(0, 90, 0));
		Set(rotatable, "center", new GameObject("Windmill centre").transform);

		GameObject small = new GameObject("Small options");
		SmallOptionsView smallView = UI(small.AddComponent<SmallOptionsView>());
		Set(smallView, "smallOptionsAnimator", Animate(small, "OnEndAnimation", "SmallOptionsOn", "SmallOptionsOff"));
		GameObject options = new GameObject("Options") { tag = "Options" };
		Animate(options, "AnimationEnded", "OptionsOn", "OptionsOff");
		Set(UI(options.AddComponent<OptionsView>()), "smallOptionsView", smallView);
		new GameObject("Retry").AddComponent<ReloadLevel>();
	}

	static Animator Animate(GameObject target, string animationEvent, params string[] states)
	{
		Animator animator = target.AddComponent<Animator>();
		foreach (string state in states) animator.events[state] = animationEvent;
		return animator;
	}

	// A view's images, buttons and sliders, each on an object named after its field; a placeholder for each sprite.
	static T UI<T>(T view) where T : MonoBehaviour
	{
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
			if (f.FieldType == typeof(Sprite)) f.SetValue(view, new Sprite { name = f.Name });
			else if (f.FieldType.Namespace == "UnityEngine.UI") f.SetValue(view, new GameObject(typeof(T).Name + "." + f.Name).AddComponent(f.FieldType));
		return view;
	}

	// A string is the field's value in JSON, as a scene file keeps it.
	static void Set(Object target, string field, object value)
	{
		FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
		f.SetValue(target, value is string json ? JsonSerializer.Deserialize(json, f.FieldType, new JsonSerializerOptions { IncludeFields = true }) : value);
	}

	public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

	public static void Click(string button) => Find<Button>(button).onClick.Invoke();

	// The ball's pointer events: down starts a putt where Putt allows it; up lets go, moved by (x, y).
	public static void PointerDown()
	{
		Putt putt = Ball;
		Input.mousePosition = Camera.main.WorldToScreenPoint(putt.transform.position);
		if (putt.isMouseOverThis() && putt.isPuttable()) putt.StartPutt();
	}

	public static void PointerUp(float x, float y)
	{
		Input.mousePosition += new Vector3(x, y, 0);
		if (Ball.IsBallBeingPutted) Ball.PuttBall();
	}

	// Waits until the ball can be putted, putts it and runs frames until it is still.
	public static void PlayPutt(float x, float y)
	{
		while (!Ball.isPuttable()) Engine.Frame();
		PointerDown();
		PointerUp(x, y);
		do Engine.Frame(); while (Ball.isMoving());
	}

	static Putt Ball => Object.FindObjectOfType<Putt>();

	// A drag on the background by x over the given frames.
	public static void Drag(float x, int frames)
	{
		RotateCamera rotateCamera = Object.FindObjectOfType<RotateCamera>();
		for (int i = 0; i <= frames; ++i)
		{
			Input.mousePosition = new Vector3(Screen.width / 2f + x * i / frames, Screen.height / 2f, 0);
			rotateCamera.Rotate();
			Engine.Frame();
		}
		rotateCamera.EndRotate();
	}
}
