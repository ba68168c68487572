/*
 * Drives the game through the Scenes helpers the way a player would and checks the results: the
 * active scene's build index, progress saved in levels.hello, PlayerPrefs, ball and camera
 * positions, strokes, and the sound and options views. Each test begins with Scenes.Start, which
 * resets the engine, on its own new temporary folder, so saved progress and settings from other
 * tests cannot leak in. Play jumps straight to a level.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one whole, as Unity is: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	static string Folder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "minigolf-" + Guid.NewGuid())).FullName;

	/// <summary>
	/// The level is 0-based: Play(2) gives build index FirstLevel + 2 = 7, which is active after
	/// these two frames.
	/// </summary>
	static LevelManager Play(int level, string folder = null)
	{
		LevelManager levelManager = Scenes.Start(folder ?? Folder());
		levelManager.LoadLevel(level);
		Scenes.Frames(2);
		return levelManager;
	}

	static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
	static int Scene => SceneManager.GetActiveScene().buildIndex;
	static JsonElement Saved(string folder, int level, string field) =>
		JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "levels.hello"))).RootElement.GetProperty("levels")[level].GetProperty(field);
	static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

	/// <summary>
	/// Debug writes to the standard error in the stub, so redirecting it lets a test read the log.
	/// </summary>
	static StringWriter Log()
	{
		StringWriter log = new StringWriter();
		Console.SetError(log);
		return log;
	}

	/// <summary>
	/// LastPlayedLevel holds a build index, and with 70 saved levels each page covers 20 levels. A
	/// value of 19 stays on page 1, 20 goes to page 2, and 40, stored as 45, goes to page 3. With
	/// no pref the first page is shown.
	/// </summary>
	[Theory]
	[InlineData(-1, 1)]
	[InlineData(19, 1)]
	[InlineData(20, 2)]
	[InlineData(40, 3)]
	[InlineData(60, 4)]
	public void StartReadsTheProgressAndGoesToThePageOfTheLastPlayedLevel(int lastPlayed, int page)
	{
		string folder = Folder();
		File.WriteAllText(Path.Combine(folder, "levels.hello"), "{\"levels\":" + Scenes.Levels(70) + "}");
		// Set before SetInt, since the stub keeps prefs in a file under this path; Start would set
		// it only later.
		Application.persistentDataPath = folder;
		if (lastPlayed >= 0) PlayerPrefs.SetInt("LastPlayedLevel", Scenes.FirstLevel + lastPlayed);
		Scenes.Start(folder).LoadLevelSelect();
		Scenes.Frames(1);
		Assert.Equal(page, Scene);
	}

	[Fact]
	public void PageButtonSwitchesThePage()
	{
		Scenes.Start(Folder()).LoadLevelSelect();
		Scenes.Frames(1);
		Scenes.Find<LoadLevel>("Page 3").loadLevel();
		Scenes.Frames(1);
		// Going back to level select returns to the page last switched to, build index 3.
		Find<LevelManager>().LoadLevelSelect();
		Scenes.Frames(1);
		Assert.Equal(3, Scene);
	}

	[Fact]
	public void LevelButtonPlaysTheLevelMarksItAttemptedAndRemembersIt()
	{
		string folder = Folder();
		Play(2, folder);
		Assert.Equal(Scenes.FirstLevel + 2, Scene);
		Assert.True(Saved(folder, 2, "hasBeenAttempted").GetBoolean());
		Assert.Equal(Scenes.FirstLevel + 2, PlayerPrefs.GetInt("LastPlayedLevel", 1));
	}

	[Fact]
	public void LevelSelectShowsPlayableAndCompletedLevels()
	{
		LevelManager levelManager = Play(0);
		// Before any completion level 5 is playable and level 6 is not; completing level 0 with
		// one putt moves that edge up by one.
		Assert.True(levelManager.isLevelPlayable(5));
		Assert.False(levelManager.isLevelPlayable(6));
		Scenes.PlayPutt(0, -200);
		levelManager.LoadLevelSelect(0);
		Scenes.Frames(1);
		Assert.True(levelManager.isLevelCompleted(0));
		Assert.True(levelManager.isLevelPlayable(6));
		Assert.False(levelManager.isLevelPlayable(7));
	}

	[Fact]
	public void PuttPushesTheBallAwayFromThePointerWithASound()
	{
		Play(0);
		Putt putt = Find<Putt>();
		// Sixty frames let the ball be still long enough to be putted. The pointer then moves 100
		// right and 60 down from the ball, and the ball goes the other way, to negative x and
		// positive z.
		Scenes.Frames(60);
		Scenes.PointerDown();
		Scenes.PointerUp(100, -60);
		Assert.True(putt.Rigidbody3D.velocity.x < 0 && putt.Rigidbody3D.velocity.z > 0);
		Assert.InRange(putt.audioSource.pitch, 0.8f, 1.2f);
		Assert.True(putt.audioSource.isPlaying);
	}

	[Fact]
	public void PuttIsRefusedBeforeTheBallHasBeenStillLongEnoughAndWhileItMovesAndItsForceClamped()
	{
		Play(0);
		Putt putt = Find<Putt>();
		// The putt is refused straight after loading. A 5000-pixel pull is clamped to a speed of
		// 14, and 70 frames later the still-moving ball is refused again.
		Scenes.PointerDown();
		Assert.False(putt.IsBallBeingPutted);
		Scenes.Frames(60);
		Scenes.PointerDown();
		Scenes.PointerUp(0, -5000);
		Assert.Equal(14, putt.Rigidbody3D.velocity.magnitude, 3);
		Scenes.Frames(70);
		Scenes.PointerDown();
		Assert.False(putt.IsBallBeingPutted);
	}

	[Fact]
	public void EachPuttIsAStrokeJudgedAgainstPar()
	{
		Play(2);
		// Level 2 has par 2 + 2 % 3 = 4 from Scenes, so three strokes are one under par, a birdie.
		for (int i = 0; i < 3; ++i) Scenes.PlayPutt(0, -20);
		Score score = Find<Score>();
		Assert.Equal(3, score.CurrentScore);
		Assert.Equal((Score.VictoryType.Good, "birdie"), (score.currentVictoryType, score.GetBird()));
	}

	/// <summary>
	/// Against par 4, 0 strokes is Amazing with no name, and 1 is three under. Strokes 4 to 7 run
	/// from par to triple bogey, and 8, four over, fails.
	/// </summary>
	[Theory]
	[InlineData(0, Score.VictoryType.Amazing, "")]
	[InlineData(1, Score.VictoryType.Good, "double eagle")]
	[InlineData(4, Score.VictoryType.Good, "par")]
	[InlineData(5, Score.VictoryType.Passable, "bogey")]
	[InlineData(7, Score.VictoryType.Passable, "triple bogey")]
	[InlineData(8, Score.VictoryType.Fail, "")]
	public void ScoreJudgesStrokesAgainstPar(int strokes, Score.VictoryType victory, string bird)
	{
		Play(2);
		Score score = Find<Score>();
		score.CurrentScore = strokes;
		Assert.Equal((victory, bird), (score.currentVictoryType, score.GetBird()));
	}

	[Fact]
	public void UndoPutsTheBallAndObstaclesBackAndTakesAStrokeAwayOnlyAfterAPutt()
	{
		Play(0);
		Transform windmill = GameObject.Find("Windmill").transform;
		Putt putt = Find<Putt>();
		Scenes.Frames(60);
		// Taken at the moment of the putt, since the windmill keeps turning; undo must return it
		// here and put the ball, stopped, back at the origin.
		Vector3 windmillAtPutt = windmill.position;
		Scenes.PointerDown();
		Scenes.PointerUp(0, -60);
		Scenes.Frames(30);
		Find<UndoPutt>().Undo();
		Assert.Equal(0, Distance(putt.transform.position, Vector3.zero), 3);
		Assert.False(putt.isMoving());
		Assert.Equal(0, Distance(windmill.position, windmillAtPutt), 3);
		Assert.Equal(0, Find<Score>().CurrentScore);
		// A second undo with no putt since leaves the strokes at 0.
		Find<UndoPutt>().Undo();
		Assert.Equal(0, Find<Score>().CurrentScore);
	}

	[Fact]
	public void ObstacleRotatesAroundItsCentre()
	{
		Play(0);
		// Play's two frames and these 58 make one second at 1/60 s per frame. At 90 degrees a
		// second about the centre at the origin, (3, 0, 3) becomes (3, 0, -3).
		Scenes.Frames(58);
		Assert.Equal(0, Distance(GameObject.Find("Windmill").transform.position, new Vector3(3, 0, -3)), 2);
	}

	[Fact]
	public void DraggingTurnsTheCameraAroundTheBallWhichItFollows()
	{
		Play(0);
		Transform camera = Camera.main.transform;
		Vector3 start = camera.position;
		Scenes.Drag(300, 30);
		Vector3 turned = camera.position;
		Assert.True(Distance(turned, start) > 1);
		// The ball starts at the origin, so an unchanged distance from it means the camera only
		// turned around it; after a putt the camera keeps the same offset from the moved ball.
		Assert.Equal(start.magnitude, turned.magnitude, 3);
		Scenes.PlayPutt(0, -60);
		Assert.Equal(0, Distance(camera.position - Find<Putt>().transform.position, turned), 3);
	}

	[Fact]
	public void HoleEndsTheLevelAndNextLoadsTheFollowingOneWithTheCompletionSaved()
	{
		string folder = Folder();
		LevelManager levelManager = Play(0, folder);
		Scenes.PlayPutt(0, -200);
		Assert.Equal(StateController.State.Gameover, Find<StateController>().CurrentState);
		levelManager.LoadNextLevel();
		Scenes.Frames(1);
		Assert.Equal(Scenes.FirstLevel + 1, Scene);
		Assert.True(Saved(folder, 0, "isCompleted").GetBoolean());
		Assert.Equal(1, Saved(folder, 0, "score").GetInt32());
	}

	[Theory]
	[InlineData(-60, 0)]
	[InlineData(-200, 5)]
	public void LevelIsNotCompletedOutsideTheHoleOrWithAFailingScore(float pull, int strokesBefore)
	{
		LevelManager levelManager = Play(0);
		// A pull of -60 stops short of the hole. A pull of -200 sinks it, but after 5 earlier
		// strokes: 6 against par 2 is four over and fails.
		Find<Score>().CurrentScore = strokesBefore;
		Scenes.PlayPutt(0, pull);
		levelManager.LoadNextLevel();
		Assert.False(levelManager.isLevelCompleted(0));
	}

	[Fact]
	public void NextAfterTheLastLevelGoesToLevelSelect()
	{
		// Level 7 is the last of LevelCount = 8, so next goes to the first page, build index 1.
		Play(Scenes.LevelCount - 1).LoadNextLevel();
		Scenes.Frames(1);
		Assert.Equal(1, Scene);
	}

	[Fact]
	public void RetryRestartsTheLevel()
	{
		Play(0);
		Scenes.PlayPutt(0, -60);
		Find<ReloadLevel>().Reload();
		Scenes.Frames(1);
		Assert.Equal(Scenes.FirstLevel, Scene);
		Assert.Equal(0, Find<Score>().CurrentScore);
		Assert.Equal(0, Find<Putt>().transform.position.magnitude, 3);
	}

	[Fact]
	public void SoundOptionsAreAppliedShownInEveryViewAndKept()
	{
		string folder = Folder();
		Play(0, folder);
		Scenes.Click("OptionsView.muteMusic");
		Scenes.Click("SmallOptionsView.muteSfx");
		Scenes.Find<Slider>("OptionsView.musicSlider").value = 0.5f;
		Scenes.Find<Slider>("OptionsView.sfxSlider").value = 0.25f;
		AudioSource music = Find<LevelManager>().GetComponent<AudioSource>();
		Assert.Equal((true, 0.5f, true, 0.25f), (music.mute, music.volume, Find<Putt>().audioSource.mute, Find<Putt>().audioSource.volume));
		string[] images = { "OptionsView.musicImage", "OptionsView.sfxImage", "SmallOptionsView.MusicImage", "SmallOptionsView.SfxImage" };
		// Sprites are placeholders named after each view's fields, so these names show which
		// off-images are shown.
		Assert.Equal("musicOff sfxOff MusicOff SfxOff", string.Join(" ", images.Select(i => Scenes.Find<Image>(i).sprite)));
		// Starts the engine anew on the same folder, so the kept settings come from the prefs
		// file.
		Play(1, folder);
		Assert.Equal((true, 0.25f), (Find<Putt>().audioSource.mute, Find<Putt>().audioSource.volume));
		Assert.Equal(0.5f, Scenes.Find<Slider>("OptionsView.musicSlider").value);
	}

	[Fact]
	public void OptionsPanelsExpandOpenCloseAndGoToLevelSelect()
	{
		Play(0);
		Image options = Scenes.Find<Image>("SmallOptionsView.OptionsImage");
		SmallOptionsView small = Find<SmallOptionsView>();
		small.toggle();
		small.toggle();
		// In each frame the engine steps every Animator first, before the image is checked.
		Scenes.Frames(1);
		Assert.Equal("OptionsOff", options.sprite.name);
		Scenes.Click("SmallOptionsView.moreOptions");
		Scenes.Frames(1);
		Assert.Equal("OptionsOn", options.sprite.name);
		small.toggle();
		Scenes.Frames(1);
		Scenes.Click("SmallOptionsView.moreOptions");
		Scenes.Frames(1);
		Assert.Equal("OptionsOff", options.sprite.name);
		Find<OptionsView>().Hide();
		Scenes.Frames(1);
		Scenes.Click("SmallOptionsView.moreOptions");
		Scenes.Frames(1);
		Assert.Equal("OptionsOn", options.sprite.name);
		Scenes.Click("OptionsView.levelSelectButton");
		Scenes.Frames(1);
		Assert.Equal(1, Scene);
	}

	[Fact]
	public void ProgressIsSavedOnQuitAndReadBackAtStart()
	{
		string folder = Folder();
		Play(0, folder);
		Scenes.PlayPutt(0, -200);
		Application.Quit();
		Assert.True(Saved(folder, 0, "isCompleted").GetBoolean());
		Assert.True(Scenes.Start(folder).isLevelCompleted(0));
	}

	[Fact]
	public void UnreadableProgressIsWarnedAboutAndTheSceneLevelsKept()
	{
		string folder = Folder();
		// The file is not JSON, so the levels set in the scene are kept and level 5 stays
		// playable.
		File.WriteAllText(Path.Combine(folder, "levels.hello"), "not json");
		StringWriter log = Log();
		LevelManager levelManager = Scenes.Start(folder);
		Assert.Contains("Warning: Could not read saved levels.", log.ToString());
		Assert.True(levelManager.isLevelPlayable(5));
	}

	[Fact]
	public void ObserversAreToldAndDestroyedOnesDropped()
	{
		Play(0);
		// Reloading destroys the first scene's observers; the first change is expected to find two
		// of them dead and remove them, the second to find none left.
		Find<ReloadLevel>().Reload();
		Scenes.Frames(2);
		StringWriter log = Log();
		Scenes.Click("OptionsView.muteMusic");
		Scenes.Click("OptionsView.muteMusic");
		Assert.Contains("2 view updated from LevelManager, 2 being removed", log.ToString());
		Assert.Contains("2 view updated from LevelManager, 0 being removed", log.ToString());
	}
}
