/*
 * Counts strokes for the level: each OnPutt from the player's Putt adds one, each undo from
 * UndoPutt takes one away, and observers are notified after every change. The count is compared
 * with targetScore to grade the result and to name it in golf terms.
 */
using System.Collections.Generic;
using UnityEngine;

public class Score : Observable
{
    private Putt putt;
    private int currentScore;
    [SerializeField]
    private int targetScore;
	private Dictionary<int, string> birdNames;

	public int CurrentScore { get { return currentScore; } set { currentScore = value; } }
	public int TargetScore { get { return targetScore; } }

	public enum VictoryType
	{
		Amazing,
		Good,
		Passable,
		Fail,
	}

	/// <summary>
	/// diff is target minus strokes. With a target of 5, 1 stroke is Amazing, 2 to 5 strokes are
	/// Good, 6 to 8 are Passable and 9 or more are Fail.
	/// </summary>
	public VictoryType currentVictoryType
	{
		get
		{
			int diff = TargetScore - CurrentScore;
			if (diff > 3)
				return VictoryType.Amazing;
			else if (diff >= 0)
				return VictoryType.Good;
			else if (diff >= -3)
				return VictoryType.Passable;
			else
				return VictoryType.Fail;
		}
	}

	/// <summary>
	/// The sign is reversed here, strokes minus target, so one under target is birdie; differences
	/// outside -3 to 3 return an empty string.
	/// </summary>
	public string GetBird()
	{
		int diff = CurrentScore - TargetScore;
		return (birdNames.ContainsKey(diff)) ? birdNames[diff] : string.Empty;
	}

	protected override void Awake()
    {
        base.Awake();
        putt = GameObject.FindGameObjectWithTag("Player").GetComponent<Putt>();
        currentScore = 0;
        putt.OnPutt += OnPutt;
		birdNames = new Dictionary<int, string>();
		birdNames[-3] = "double eagle";
		birdNames[-2] = "eagle";
		birdNames[-1] = "birdie";
		birdNames[0] = "par";
		birdNames[1] = "bogey";
		birdNames[2] = "double bogey";
		birdNames[3] = "triple bogey";
    }

    /// <summary>
    /// Overrides Start without calling base, so the first notify in Observable.Start doesn't run
    /// for Score; the subscription expects an UndoPutt on the player.
    /// </summary>
    protected override void Start()
    {
        putt.GetComponent<UndoPutt>().OnUndo += Undo;
    }

    void Undo()
    {
        currentScore--;
        notify();
    }

    void OnPutt(Vector3 velocity){
		currentScore++;
		notify();
	}
}
