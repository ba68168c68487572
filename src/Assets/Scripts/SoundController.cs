/*
 * Keeps the music and effects volumes and mute flags, read from PlayerPrefs in Awake with full
 * volume and sound on as defaults. Every change writes all four settings back, applies them to
 * this object's AudioSource for music and to the ball's audioSource for effects, then notifies
 * observers. Settings are applied again on every scene load, since each level brings a new ball.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundController : Observable
{
	private AudioSource music;
	private float musicVolume;
	private float sfxVolume;
	private bool isMusicMuted;
	private bool isSfxMuted;

	public float MinVolume { get { return 0; } }
	public float MaxVolume { get { return 1; } }
	/// <summary>
	/// Setting the value it already has neither saves nor notifies.
	/// </summary>
	public float MusicVolume { get { return musicVolume; } set { if (musicVolume != value) { musicVolume = value; changed(); } } }
	public float SfxVolume { get { return sfxVolume; } set { if (sfxVolume != value) { sfxVolume = value; changed(); } } }
	public bool IsMusicMuted { get { return isMusicMuted; } }
	public bool IsSfxMuted { get { return isSfxMuted; } }

	public void toggleMuteMusic()
	{
		isMusicMuted = !isMusicMuted;
		changed();
	}

	public void toggleMuteSfx()
	{
		isSfxMuted = !isSfxMuted;
		changed();
	}

	protected override void Awake()
	{
		base.Awake();
		// apply uses this source, so it must be fetched before apply runs.
		music = gameObject.GetComponent<AudioSource>();
		musicVolume = PlayerPrefs.GetFloat("MusicVolume", MaxVolume);
		sfxVolume = PlayerPrefs.GetFloat("SfxVolume", MaxVolume);
		isMusicMuted = PlayerPrefs.GetInt("MusicMuted", 0) == 1;
		isSfxMuted = PlayerPrefs.GetInt("SfxMuted", 0) == 1;
		apply();
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene s, LoadSceneMode lsm)
	{
		apply();
	}

	private void changed()
	{
		PlayerPrefs.SetFloat("MusicVolume", musicVolume);
		PlayerPrefs.SetFloat("SfxVolume", sfxVolume);
		PlayerPrefs.SetInt("MusicMuted", isMusicMuted ? 1 : 0);
		PlayerPrefs.SetInt("SfxMuted", isSfxMuted ? 1 : 0);
		apply();
		notify();
	}

	private void apply()
	{
		music.volume = musicVolume;
		music.mute = isMusicMuted;
		Putt putt = FindObjectOfType<Putt>();
		if (putt != null)
		{
			putt.audioSource.volume = sfxVolume;
			putt.audioSource.mute = isSfxMuted;
		}
	}
}
