using UnityEngine;

/// <summary>
/// Shows the Android variant of an item and hides the iOS one.
/// </summary>
public class PlatformSelector : MonoBehaviour {
	public GameObject androidItem;
	
	public GameObject iosItem;

	// Use this for initialization
	void Start () {
		// use android image for now
		if(androidItem != null) {
			androidItem.SetActive(true);
		}
		if(iosItem != null) {
			iosItem.SetActive(false);
		}
	}
}
