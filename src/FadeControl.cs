/*
 * Turns on the fade panel's Image in Awake so the scene opens covered; removeFadeIn deactivates
 * the whole panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeControl : MonoBehaviour {
	public GameObject fadePanel;
    
	// Use this for initialization
	void Awake () {
		if (fadePanel != null) {
			Image panel = fadePanel.GetComponent<Image> ();

			if (panel != null) {
				panel.enabled = true;
			}
		}
	}

	public void removeFadeIn() {
		if (fadePanel != null) {
			fadePanel.SetActive (false);
		}
	}
}
