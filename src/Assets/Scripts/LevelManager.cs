/*
 * Keeps one persistent level manager across scenes that tracks each level's completion, attempts
 * and score, and saves them as JSON in the persistent data folder. Callers pick a target with a
 * Load method, which sets loadingLevelIndex and plays LoadOut. OnAnimationComplete then loads that
 * scene, and OnSceneLoaded plays LoadIn and marks the level attempted. Levels are addressed in two
 * ways, by position in the levels list and by scene build index, and buildIndexToArrayIndex joins
 * the two. The last scene played is kept in PlayerPrefs under LastPlayedLevel so that level select
 * can open on the matching page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{

	/// <summary>
	/// One saved entry per level; the fields are public and serialized so JsonUtility writes them.
	/// </summary>
	[Serializable]
	class LevelObject
	{
		[SerializeField]
		public int buildIndex;
		[SerializeField]
		public bool isCompleted;
		[SerializeField]
		public bool hasBeenAttempted;
		[SerializeField]
		public int score;
	}

	/// <summary>
	/// Wrapper that makes the list a field of a top-level object, which JsonUtility needs before it
	/// will serialize it.
	/// </summary>
	[Serializable]
	class LevelList
	{
		public List<LevelObject> levels;
	}

	[SerializeField]
	private List<LevelObject> levels;
	/// <summary>
	/// Maps a scene build index to its position in levels; it is built in Awake after any saved
	/// list has been loaded.
	/// </summary>
	private Dictionary<int, int> buildIndexToArrayIndex;
	private Animator animator;
	[SerializeField]
	private List<int> SceneSelectsIndexes;
    private string saveFile;
    private int levelSlack = 6;
    private int levelsCompleted;

	private const int OpeningScene = 0;
	private const int LevelSelectIndex = 1;
	private int loadingLevelIndex;

    [SerializeField]
	private bool shouldLoadLevels;
    [SerializeField]
	private bool isMain;

    /// <summary>
    /// The index is a list position: with 4 levels completed and a slack of 6, positions 0 to 9 are
    /// playable, no matter which levels were completed.
    /// </summary>
    public bool isLevelPlayable(int index)
    {
        return levelsCompleted + levelSlack > index;
    }

    /// <summary>
    /// Takes a list position, not a build index.
    /// </summary>
    public bool isLevelCompleted(int index)
    {
        return levels[index].isCompleted;
    }

    private void deleteOthers(Scene s, LoadSceneMode lsm)
    {
        if (!isMain)
        {
            Destroy(this.gameObject);
        }
    }

	private void Awake()
	{
        // Copies without isMain remove themselves at once, which leaves the isMain instance that
        // DontDestroyOnLoad keeps alive across loads.
        if (!isMain)
        {
            DestroyImmediate(gameObject);
            return;
        }

        // saveFile must be set before loadLevels runs, because that method reads it.
        saveFile = Application.persistentDataPath + "/levels.hello";
        DontDestroyOnLoad(gameObject);
        // When loading is off, the list serialized in the inspector is used as is; when it is on,
        // loaded data must replace levels before the map below is built so that indices point into
        // the new list.
        if (shouldLoadLevels)
        {
            loadLevels();
        }

		buildIndexToArrayIndex = new Dictionary<int, int>();

		animator = gameObject.GetComponent<Animator>();

		for (int i = 0; i < levels.Count; ++i)
		{
			buildIndexToArrayIndex[levels[i].buildIndex] = i;
		}
        // The handlers are registered once, on the main instance; loadLevelSelectBase then picks
        // the first scene to go to from LastPlayedLevel.
        updateCompletedLevelsCount();
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.sceneLoaded += deleteOthers;
		loadLevelSelectBase();

        // Starting LoadOut at 0.9999 of its normalized time plays only its last moment instead of
        // the whole transition.
        animator.Play("LoadOut", 0, 0.9999f);
    }

    public void updateCompletedLevelsCount()
    {
        Debug.Log("Updating level completed count");
        // Counts completed entries anywhere in the list, not a run that starts at the first level.
        levelsCompleted = levels.Count(x => x.isCompleted);
    }

	/// <summary>
	/// Chooses which scene level select should open, without loading it. A select scene that was
	/// played last is used directly. A level maps to a select page by its list position in bands of
	/// 20: position 25 picks SceneSelectsIndexes[1], and position 60 or above picks [3].
	/// </summary>
	private void loadLevelSelectBase()
	{
        // Saving first stores the current level's progress before leaving it.
        SaveLevels();
		Debug.Log("loading level select");
		int currentBuildIndex = SceneManager.GetActiveScene().buildIndex;
		Debug.Log("LoadLevelSelect : current is " + currentBuildIndex);
		if (currentBuildIndex == OpeningScene)
		{
			Debug.Log("LoadLevelSelect : current Scene is opening scene");
			// Falls back to LevelSelectIndex when nothing is stored; a stored value that is
			// neither a select scene nor a mapped level makes the dictionary indexer below throw
			// KeyNotFoundException.
			int levelToLoad = PlayerPrefs.GetInt("LastPlayedLevel", LevelSelectIndex);
			if (SceneSelectsIndexes.Contains(levelToLoad))
			{
				loadingLevelIndex = levelToLoad;
			}
			else
			{
				int arrayIndex = buildIndexToArrayIndex[levelToLoad];
				if (arrayIndex < 20)
					loadingLevelIndex = SceneSelectsIndexes[0];
				else if (arrayIndex < 40)
					loadingLevelIndex = SceneSelectsIndexes[1];
				else if (arrayIndex < 60)
					loadingLevelIndex = SceneSelectsIndexes[2];
				else
					loadingLevelIndex = SceneSelectsIndexes[3];
			}
		}
		else
		{
			int levelToLoad = PlayerPrefs.GetInt("LastPlayedLevel", LevelSelectIndex);
			// Outside the opening scene, any unmapped value, such as a select scene or the
			// default, is loaded directly.
			if (!buildIndexToArrayIndex.TryGetValue(levelToLoad, out int arrayIndex))
				loadingLevelIndex = levelToLoad;
			else if (arrayIndex < 20)
				loadingLevelIndex = SceneSelectsIndexes[0];
			else if (arrayIndex < 40)
				loadingLevelIndex = SceneSelectsIndexes[1];
			else if (arrayIndex < 60)
				loadingLevelIndex = SceneSelectsIndexes[2];
			else
				loadingLevelIndex = SceneSelectsIndexes[3];
		}

		Debug.Log("LoadLevelSelect : loading level index is " + loadingLevelIndex);
		Debug.Log(animator);
		// Unscaled time lets the transition play even when Time.timeScale is 0.
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
	}

	/// <summary>
	/// Overload with no parameters, used as a button listener by the options views.
	/// </summary>
	public void LoadLevelSelect()
	{
		loadLevelSelectBase();
		animator.Play("LoadOut");
	}

	public void LoadNextLevel()
	{
        SaveLevels();
		// Assumes the active scene is a mapped level; the next level is the following list
		// position, so position 5 loads levels[6].buildIndex, and after the last entry level
		// select opens instead.
		Debug.Log("On level " + buildIndexToArrayIndex[SceneManager.GetActiveScene().buildIndex]);
		int nextIndex = buildIndexToArrayIndex[SceneManager.GetActiveScene().buildIndex] + 1;
		if (nextIndex >= levels.Count)
		{
			LoadLevelSelect();
		}
		else
		{
			int buildIndex = levels[nextIndex].buildIndex;
			loadingLevelIndex = buildIndex;
			animator.Play("LoadOut");
		}
	}

	/// <summary>
	/// index is a list position, and its build index becomes the target.
	/// </summary>
	public void LoadLevel(int index)
	{
        SaveLevels();
		Debug.Log("LoadLevel : loading " + index);
		Debug.Log("LoadLevel : levels is " + levels.Count);
		loadingLevelIndex = levels[index].buildIndex;
		animator.Play("LoadOut");
	}

	/// <summary>
	/// index picks an entry of SceneSelectsIndexes; the completed count is refreshed so select
	/// pages see the latest progress.
	/// </summary>
	public void LoadLevelSelect(int index)
	{
        SaveLevels();
        updateCompletedLevelsCount();
		loadingLevelIndex = SceneSelectsIndexes[index];
		animator.Play("LoadOut");
		Debug.Log("Loading scene select : " + loadingLevelIndex);
	}

	/// <summary>
	/// The only place in this class that loads a scene, since the Load methods just set the target
	/// and start LoadOut; the scene change waits until this is called.
	/// </summary>
	public void OnAnimationComplete()
	{
		Debug.Log("Loading complete");
		SceneManager.LoadScene(loadingLevelIndex);
	}

	/// <summary>
	/// Reads the active scene rather than the s argument.
	/// </summary>
	private void OnSceneLoaded(Scene s, LoadSceneMode lsm)
	{
		int currentSceneBuildIndex = SceneManager.GetActiveScene().buildIndex;
		// Skipped when no Animator was found in Awake.
		if (animator)
		{
			animator.Play("LoadIn");
			if (buildIndexToArrayIndex.ContainsKey(currentSceneBuildIndex))
			{
				int arrayIndex = buildIndexToArrayIndex[currentSceneBuildIndex];
				levels[arrayIndex].hasBeenAttempted = true;
                SaveLevels();
			}
		}

		if (currentSceneBuildIndex != OpeningScene)
		{
			// Select scenes are recorded as well, which is why loadLevelSelectBase checks
			// SceneSelectsIndexes first.
			PlayerPrefs.SetInt("LastPlayedLevel", currentSceneBuildIndex);
		}
	}

    void OnApplicationQuit()
    {
        SaveLevels();
    }

    /// <summary>
    /// When the active scene is a level, this needs an object tagged GameController that carries
    /// StateController and Score. Completion is sticky: once true it stays true, and it becomes
    /// true when the state is Gameover and the grade isn't Fail. Each save overwrites the stored
    /// score with the current one, even if the earlier score was better.
    /// </summary>
    public void SaveLevels()
    { 
        Debug.Log("Saving Levels");
        int currentSceneBuildIndex = SceneManager.GetActiveScene().buildIndex;
        if (buildIndexToArrayIndex.ContainsKey(currentSceneBuildIndex))
        {
            int arrayIndex = buildIndexToArrayIndex[currentSceneBuildIndex];
            levels[arrayIndex].hasBeenAttempted = true;

            GameObject controller = GameObject.FindGameObjectWithTag("GameController");
            StateController stateController = controller.GetComponent<StateController>();
            Score score = controller.GetComponent<Score>();

            levels[arrayIndex].isCompleted = levels[arrayIndex].isCompleted ||
                (stateController.CurrentState == StateController.State.Gameover && score.currentVictoryType != Score.VictoryType.Fail);
            levels[arrayIndex].score = score.CurrentScore;
        }

        // The wrapper object is written with JsonUtility, and the whole list is rewritten on every
        // save.
        LevelList data = new LevelList();
        data.levels = new List<LevelObject>(levels);
        File.WriteAllText(saveFile, JsonUtility.ToJson(data));
    }

    /// <summary>
    /// A file that isn't valid JSON logs a warning and keeps the current list; a missing file
    /// changes nothing.
    /// </summary>
    public void loadLevels()
    {
        if (File.Exists(saveFile))
        {
            LevelList data = null;
            try
            {
                data = JsonUtility.FromJson<LevelList>(File.ReadAllText(saveFile));
            }
            catch (ArgumentException)
            {
                Debug.LogWarning("Could not read saved levels.");
            }
            if (data != null && data.levels != null)
            {
                levels = data.levels;
            }
            updateCompletedLevelsCount();
        }
    }
}
