/*
 * Compact options menu that expands and collapses with an animation and shows the
 * SoundController's mute state in its button sprites. It also opens the full OptionsView panel
 * tagged Options. All wiring happens in Start, so the LevelManager and the Options object must
 * exist by then. isAnimating blocks toggle until OnEndAnimation runs, while Hide doesn't check it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallOptionsView : MonoBehaviour, iObserver
{
	private SoundController soundController;
	LevelManager levelManager;

	[SerializeField]
	Animator smallOptionsAnimator;

	private bool isExpanded;
	private bool isAnimating;

	[SerializeField]
	private Image OptionsImage;
	[SerializeField]
	private Image MusicImage;
	[SerializeField]
	private Image SfxImage;

	[SerializeField]
	private Sprite OptionsOn;
	[SerializeField]
	private Sprite OptionsOff;
	[SerializeField]
	private Sprite MusicOn;
	[SerializeField]
	private Sprite MusicOff;
	[SerializeField]
	private Sprite SfxOn;
	[SerializeField]
	private Sprite SfxOff;

	[SerializeField]
	private Button muteMusic;
	[SerializeField]
	private Button muteSfx;
	[SerializeField]
	private Button levelSelect;
	[SerializeField]
	private Button moreOptions;

	private OptionsView mainOptions;

	private void Start()
	{
		levelManager = FindObjectOfType<LevelManager>();
		soundController = levelManager.GetComponent<SoundController>();
		Debug.Log(soundController.name);
		muteMusic.onClick.AddListener(soundController.toggleMuteMusic);
		muteSfx.onClick.AddListener(soundController.toggleMuteSfx);
		levelSelect.onClick.AddListener(levelManager.LoadLevelSelect);
		// Starting at normalized time 1 puts the menu in its collapsed end pose without playing
		// the transition.
		smallOptionsAnimator.Play("SmallOptionsOff", 0, 1);
		mainOptions = GameObject.FindGameObjectWithTag("Options").GetComponent<OptionsView>();
		moreOptions.onClick.AddListener(mainOptions.Show);
		soundController.addObserver(this);
	}

	public void toggle()
	{
		if (isAnimating) { return; }

		if (isExpanded)
		{
			smallOptionsAnimator.Play("SmallOptionsOff");
			isExpanded = false;
			isAnimating = true;
		}
		else
		{
			smallOptionsAnimator.Play("SmallOptionsOn");
			isExpanded = true;
			isAnimating = true;
		}
	}

	public void Hide()
	{
		if (isExpanded)
		{
			smallOptionsAnimator.Play("SmallOptionsOff");
			isExpanded = false;
			isAnimating = true;
		}
	}

	public void OnEndAnimation()
	{
		isAnimating = false;
		// Shows the OptionsOff sprite while expanded and OptionsOn while collapsed.
		OptionsImage.sprite = isExpanded ? OptionsOff : OptionsOn;
		OnNotify();
	}

	public void OnNotify()
	{
		// Unity's equality makes a destroyed component compare equal to null, so a notification
		// that reaches a destroyed view returns early.
		if (this == null)
		{
			return;
		}

		// Looks the controller up again if it hasn't been set yet or the referenced object was
		// destroyed.
		if (soundController == null)
		{
			Debug.LogWarning("Sound controller is missing.");
			levelManager = FindObjectOfType<LevelManager>();
			soundController = levelManager.GetComponent<SoundController>();
		}
		if (soundController.IsMusicMuted)
		{
			Debug.Log(MusicOff);
			Debug.Log(MusicImage);
			Debug.Log(this.name);
			MusicImage.sprite = MusicOff;
		}
		else
		{
			MusicImage.sprite = MusicOn;
		}
		SfxImage.sprite = soundController.IsSfxMuted ? SfxOff : SfxOn;
		OptionsImage.sprite = isExpanded ? OptionsOff : OptionsOn;
	}
}
