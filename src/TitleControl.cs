using UnityEngine;

/// <summary>
/// Title screen. Its Endless, Timed and Zen buttons choose the play mode and start the game.
/// </summary>
public class TitleControl : MonoBehaviour {

	public string mainScene = "scene_main";

	public PromoPopupControl promoPopup;

	// Use this for initialization
	void Start () {
		SocialControl.login();
		Native.init();
		if(promoPopup != null) {
			promoPopup.show();
		}
	}

	public void playEndless() {
		play(DataManager.PlayMode.ENDLESS);
	}

	public void playTimed() {
		play(DataManager.PlayMode.TIMED);
	}

	public void playZen() {
		play(DataManager.PlayMode.ZEN);
	}

	private void play(DataManager.PlayMode playMode) {
		DataManager.instance.playMode = playMode;
		Analytics.logPlayMode(playMode);
		if(mainScene != null) {
			Application.LoadLevel(mainScene);
		}
	}
}
