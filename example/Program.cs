// Plays one short session as a player would, each step through the game's own code, and prints what the player sees
// after it. The engine's log goes to the standard error.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Each Step performs one player action and runs the given number of frames, so that any load or
// animation the action starts can take effect. It then prints one line read from the active scene.
// The save folder is the first argument, or "save" under the working directory, so progress and
// sound settings carry over between runs.
LevelManager levelManager = Scenes.Start(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "save"));
Step("opening scene", () => { }, 0);
Step("start button", levelManager.LoadLevelSelect, 1);
// A method group's receiver is found when Step is called, in the scene the previous step left
// (here the first page), while a lambda looks things up only when it runs.
Step("page 2 button", Scenes.Find<LoadLevel>("Page 2").loadLevel, 1);
Step("level 1 button", () => levelManager.LoadLevel(0), 2);
// A 60-pixel pull leaves the ball short of the hole at (0, 0, 6); after the undo, the 200-pixel
// pull sinks it in one stroke against the first level's par of 2.
Step("putt", () => Scenes.PlayPutt(0, -60), 0);
Step("undo button", Find<UndoPutt>().Undo, 1);
Step("putt", () => Scenes.PlayPutt(0, -200), 0);
Step("next button", levelManager.LoadNextLevel, 2);
Step("drag", () => Scenes.Drag(300, 30), 0);
Step("options button", Find<SmallOptionsView>().toggle, 1);
Step("mute music", () => Scenes.Click("SmallOptionsView.muteMusic"), 0);
Step("mute effects", () => Scenes.Click("SmallOptionsView.muteSfx"), 0);
Step("music volume", () => Scenes.Find<Slider>("OptionsView.musicSlider").value = 0.5f, 0);
Step("effects volume", () => Scenes.Find<Slider>("OptionsView.sfxSlider").value = 0.25f, 0);
Step("more options", () => Scenes.Click("SmallOptionsView.moreOptions"), 1);
Step("close", Find<OptionsView>().Hide, 1);
Step("retry button", Find<ReloadLevel>().Reload, 2);
Step("quit", Application.Quit, 0);

static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

static void Step(string step, Action action, int frames)
{
	action();
	Scenes.Frames(frames);
	LevelManager levels = Find<LevelManager>();
	// One letter per level; with fresh progress the tests expect level 5 to show P and level 6 to
	// show -.
	string line = step + ": scene " + SceneManager.GetActiveScene().buildIndex + ", levels " +
		string.Concat(Enumerable.Range(0, Scenes.LevelCount).Select(i => levels.isLevelCompleted(i) ? 'C' : levels.isLevelPlayable(i) ? 'P' : '-'));
	// Only level scenes have a Score, so the opening and page scenes print just the scene and the
	// levels.
	Score score = Find<Score>();
	if (score != null)
		line += $", strokes {score.CurrentScore} (par {score.TargetScore}) {score.currentVictoryType} \"{score.GetBird()}\"" +
			$", ball at {Find<Putt>().transform.position}, camera at {Camera.main.transform.position}" +
			$", options {string.Join(" ", new[] { "OptionsView.musicImage", "OptionsView.sfxImage", "SmallOptionsView.OptionsImage", "SmallOptionsView.MusicImage", "SmallOptionsView.SfxImage" }.Select(i => Scenes.Find<Image>(i).sprite))}" +
			$", music {Scenes.Find<Slider>("OptionsView.musicSlider").value} effects {Scenes.Find<Slider>("OptionsView.sfxSlider").value}";
	Console.WriteLine(line);
}
