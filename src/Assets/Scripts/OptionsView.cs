/*
 * Drives the full options panel. It binds the sliders and mute buttons to the SoundController on
 * the LevelManager object, refreshes slider positions and sprites whenever that controller
 * notifies, and plays the show and hide animations. isAnimating blocks Show and Hide until
 * AnimationEnded runs, so the panel can't switch in the middle of a transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsView : MonoBehaviour, iObserver
{
	private Animator animator;
	private SoundController soundController;
	LevelManager levelManager;

	private bool isVisible;
	private bool isAnimating;

	[SerializeField]
	private Image musicImage;
	[SerializeField]
	private Image sfxImage;

	[SerializeField]
	private Sprite musicOn;
	[SerializeField]
	private Sprite musicOff;
	[SerializeField]
	private Sprite sfxOn;
	[SerializeField]
	private Sprite sfxOff;

	[SerializeField]
	private Slider musicSlider;
	[SerializeField]
	private Slider sfxSlider;

	[SerializeField]
	private SmallOptionsView smallOptionsView;

	[SerializeField]
	private Button levelSelectButton;
	[SerializeField]
	private Button muteMusic;
	[SerializeField]
	private Button muteSfx;

	private void Awake()
	{
		animator = gameObject.GetComponent<Animator>();
		levelManager = FindObjectOfType<LevelManager>();
		soundController = levelManager.GetComponent<SoundController>();
		muteMusic.onClick.AddListener(soundController.toggleMuteMusic);
		muteSfx.onClick.AddListener(soundController.toggleMuteSfx);
		musicSlider.minValue = soundController.MinVolume;
		musicSlider.maxValue = soundController.MaxVolume;
		sfxSlider.minValue = soundController.MinVolume;
		sfxSlider.maxValue = soundController.MaxVolume;

		musicSlider.onValueChanged.AddListener(setMusicVolume);
		sfxSlider.onValueChanged.AddListener(setSfxVolume);
		levelSelectButton.onClick.AddListener(levelManager.LoadLevelSelect);

		if (animator != null)
		{
			// Starting OptionsOff at normalized time 1 puts the panel in its hidden end pose
			// without playing the transition.
			animator.Play("OptionsOff", 0, 1);
		}
	}

	private void Start()
	{
		Debug.Log("hello");
		soundController.addObserver(this);
		// Refreshed once right after registering so the controls show the current volumes and mute
		// state before any notification arrives.
		OnNotify();
	}

	public void OnNotify()
	{
		musicSlider.value = soundController.MusicVolume;
		sfxSlider.value = soundController.SfxVolume;
		musicImage.sprite = soundController.IsMusicMuted ? musicOff : musicOn;
		sfxImage.sprite = soundController.IsSfxMuted ? sfxOff : sfxOn;
	}
	
	public void setMusicVolume(float value)
	{
		soundController.MusicVolume = value;
	}

	public void setSfxVolume(float value)
	{
		soundController.SfxVolume = value;
	}

	public void Show()
	{
		if (!isVisible && !isAnimating)
		{
			isAnimating = true;
			isVisible = true;
			animator.Play("OptionsOn");
			// Opening the full panel collapses the small panel, if one is linked.
			if (smallOptionsView != null)
			{
				smallOptionsView.Hide();
			}
		}
	}

	public void Hide()
	{
		if (isVisible && !isAnimating)
		{
			isAnimating = true;
			isVisible = false;
			animator.Play("OptionsOff");
		}
	}

	/// <summary>
	/// Clears the lock set by Show or Hide; until this runs, both calls return without doing
	/// anything.
	/// </summary>
	public void AnimationEnded()
	{
		isAnimating = false;
		OnNotify();
	}
}
