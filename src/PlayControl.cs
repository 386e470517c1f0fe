/*
 * Drives the score screen buttons. The icon and the play button's target depend on the play mode,
 * and the back key and home button leave the screen. Sharing and rating go through Native and are
 * logged with the "Score Screen" label.
 */
using UnityEngine;

using UnityEngine.UI;

public class PlayControl : MonoBehaviour {
	private const string ANDROID_SHARE_PREFIX_WEB = "http://play.google.com/store/apps/details?id=";
	private const string ANDROID_PACKAGE_NAME = "com.example.followthedots";

	public string lastScene = "scene_title";
	
	public string mainScene = "scene_main";
	
	public string titleScene = "scene_title";
	
	public Image homeImage;
	
	public Image playImage;


	// Use this for initialization
	void Start () {
		// Endless mode shows the home icon, and every other mode shows the play icon.
		if(DataManager.instance.playMode == DataManager.PlayMode.ENDLESS) {
			if(homeImage != null) {
				homeImage.enabled = true;
			}
			if(playImage != null) {
				playImage.enabled = false;
			}
		} else {
			if(homeImage != null) {
				homeImage.enabled = false;
			}
			if(playImage != null) {
				playImage.enabled = true;
			}
		}
	}

	public void onClick() {
		// Endless play goes back to lastScene, which is the title scene by default. Other modes
		// load mainScene again for a new round.
		if(DataManager.instance.playMode == DataManager.PlayMode.ENDLESS) {
			if(lastScene != null) {
				Application.LoadLevel(lastScene);
			}
		} else {
			if(mainScene != null) {
				Application.LoadLevel(mainScene);
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// back key for Android
		if(Input.GetKeyDown(KeyCode.Escape)) {
			goBack();
		}
	}
	
	public void goHome() {
		if(titleScene != null) {
			Application.LoadLevel(titleScene);
		}
	}
	
	public void goBack() {
		if(lastScene != null) {
			Application.LoadLevel(lastScene);
		}
	}
	
	public void shareGame() {
		Native.shareGame();
		Analytics.logShareGame("Score Screen");
	}
	
	public void rateGame() {
		FeedbackControl.setUserHasRated();
		Native.rateGame();
		Analytics.logRateGame("Score Screen");
	}
}
