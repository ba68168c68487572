// Plays one short session of the game as a player would, each step through the game's own code, and prints what the
// player sees after it. The engine's own log goes to the standard error.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

Scenes.Start(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "save"));
LevelManager levelManager = UnityEngine.Object.FindObjectOfType<LevelManager>();
Show("opening scene");
levelManager.LoadLevelSelect();
Scenes.Frames(1);
Show("start button");
Scenes.Find<LoadLevel>("Page 2").loadLevel();
Scenes.Frames(1);
Show("page 2 button");
levelManager.LoadLevel(0);
Scenes.Frames(2);
Show("level 1 button");
Scenes.PlayPutt(0, -60);
Show("putt");
Find<UndoPutt>().Undo();
Scenes.Frames(1);
Show("undo button");
Scenes.PlayPutt(0, -200);
Show("putt");
levelManager.LoadNextLevel();
Scenes.Frames(2);
Show("next button");
Scenes.Drag(300, 30);
Show("drag");
Find<SmallOptionsView>().toggle();
Scenes.Frames(1);
Show("options button");
Scenes.Click("SmallOptionsView.muteMusic");
Show("mute music");
Scenes.Click("SmallOptionsView.muteSfx");
Show("mute effects");
Scenes.Find<Slider>("OptionsView.musicSlider").value = 0.5f;
Scenes.Find<Slider>("OptionsView.sfxSlider").value = 0.25f;
Show("volume sliders");
Scenes.Click("SmallOptionsView.moreOptions");
Scenes.Frames(1);
Show("more options");
Find<OptionsView>().Hide();
Scenes.Frames(1);
Show("close");
Find<ReloadLevel>().Reload();
Scenes.Frames(2);
Show("retry button");
Application.Quit();
Show("quit");

static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

static void Show(string step)
{
	LevelManager levels = Find<LevelManager>();
	string line = step + ": scene " + SceneManager.GetActiveScene().buildIndex + ", levels " +
		string.Concat(Enumerable.Range(0, Scenes.LevelCount).Select(i => levels.isLevelCompleted(i) ? 'C' : levels.isLevelPlayable(i) ? 'P' : '-'));
	Score score = Find<Score>();
	if (score != null)
	{
		line += $", strokes {score.CurrentScore} (par {score.TargetScore}) {score.currentVictoryType} \"{score.GetBird()}\"" +
			$", hole {score.GetComponent<StateController>().CurrentState}, ball at {Find<Putt>().transform.position}, camera at {Camera.main.transform.position}" +
			$", options {Sprites("OptionsView.musicImage", "OptionsView.sfxImage", "SmallOptionsView.OptionsImage", "SmallOptionsView.MusicImage", "SmallOptionsView.SfxImage")}" +
			$", music {Scenes.Find<Slider>("OptionsView.musicSlider").value} effects {Scenes.Find<Slider>("OptionsView.sfxSlider").value}";
	}
	Console.WriteLine(line);
}

static string Sprites(params string[] images) => string.Join(" ", images.Select(i => Scenes.Find<Image>(i).sprite));
