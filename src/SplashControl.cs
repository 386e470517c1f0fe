/*
 * A splash screen that, when autoLaunch is set, loads the titleScreen scene after launchDelay
 * seconds.
 */
using UnityEngine;

public class SplashControl : MonoBehaviour {

	public string titleScreen;

	public bool autoLaunch;

	public float launchDelay = 2.0f;
	// Use this for initialization
	void Start () {
		if (autoLaunch) {
			// Invoke looks the method up by its name string, so this literal must match gotoTitle.
			this.Invoke ("gotoTitle", launchDelay);
		}
	}

	private void gotoTitle() {
		if (titleScreen != null) {
			Application.LoadLevel (titleScreen);
		}
	}
}
