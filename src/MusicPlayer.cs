/*
 * Keeps one music player alive across scene loads, with the background and game-over audio
 * sources. Sound and music mute flags are stored in PlayerPrefs as 0 or 1 under two keys and
 * reapplied whenever a scene brings in another copy.
 */
using UnityEngine;
using System.Collections;

public class MusicPlayer : MonoBehaviour {
	private const int FADE_STEPS = 10;
	
	public static string KEY_MUTE = "muted";
	
	public static string KEY_MUSIC_MUTE = "music-muted";
	
	public static MusicPlayer instance;
	
	[Tooltip("The background music audio source")]
	public AudioSource backgroundMusic;
	
	public AudioSource gameOverMusic;
	
	private bool shouldMuteMusic = false;

	// Use this for initialization
	void Awake () {
		// The first instance survives scene loads. Later copies are destroyed, but they make the
		// survivor reapply the saved settings.
		if(instance == null) {
			DontDestroyOnLoad(gameObject);
			instance = this;
			init();
		} else if(instance != this) {
			Destroy (gameObject);
			instance.init();
		}
	}
	
	void init() {
		int mute = PlayerPrefs.GetInt(KEY_MUTE, 0);
		int musicMute = PlayerPrefs.GetInt(KEY_MUSIC_MUTE, 0);
		// A stored flag of 0 or 1 gives a volume of 1 or 0.
		AudioListener.volume = 1 - mute;
		muteMusic(musicMute == 1, false);
	}
	
	IEnumerator fadeOutMusic() {
		// Steps the volume down in FADE_STEPS equal parts, one per frame, then stops the music.
		float dec = backgroundMusic.volume / FADE_STEPS;
		float vol = backgroundMusic.volume;
		// About FADE_STEPS frames, and the loop ends once the remaining volume reaches zero or
		// less.
		while(vol > 0f) {
			backgroundMusic.volume = vol;
			yield return null;
			vol -= dec;
		}
		backgroundMusic.Stop();
	}
	
	public void playGameOverMusic() {
		StartCoroutine("fadeOutMusic");
		gameOverMusic.enabled = true;
		gameOverMusic.Play();
	}
	
	public void muteMusic(bool mute, bool save) {
		backgroundMusic.mute = mute;
		if(save) {
			int val = mute ? 1 : 0;
			PlayerPrefs.SetInt(KEY_MUSIC_MUTE, val);
		}
	    print("mute music " +  mute + ", " + save);
	}
	
	public void muteSounds(bool mute) {
		int val = mute ? 1 : 0;
		PlayerPrefs.SetInt(KEY_MUTE, val);
		AudioListener.volume = 1 - val;
	}
	
	public void stopMusic() {
		backgroundMusic.Stop();
	}
	
	public void startMusic() {
		backgroundMusic.Play();
	}
	
	public bool isMusicMuted() {
		// With no stored value the default 0 means not muted.
		return PlayerPrefs.GetInt(KEY_MUSIC_MUTE, 0) == 1 ? true : false;
	}
	
	public bool isAudioMuted() {
		return PlayerPrefs.GetInt(KEY_MUTE, 0) == 1 ? true : false;
	}
}
