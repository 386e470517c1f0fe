/*
 * Spins a progress image clockwise at degreesPerSecond while enable is set. It starts hidden and
 * stopped. startProgress turns it on only when the given name matches this object's name, and any
 * other name stops it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressAnimator : MonoBehaviour {
	public float degreesPerSecond = 90;
	
	public bool enable = false;
	
	private float theta;
	
	private RectTransform rt;
	
	private Image image;

	// Use this for initialization
	void Start () {
		rt = GetComponent<RectTransform>();
		image = GetComponent<Image>();
		stopProgress();
	}
	
	// Update is called once per frame
	void Update () {
		if(enable) {
			rotate();
		}
	}
	
	private void rotate() {
		// A negative z angle turns it clockwise.
		rt.Rotate(new Vector3(0, 0, -Time.deltaTime * degreesPerSecond));
	}
	
	private void startProgress(string name) {
		if(this.name.Equals(name)) {
			enable = true;
			if(image != null) {
				image.enabled = true;
			}
		} else {
			stopProgress();
		}
	}
	
	private void stopProgress() {
		this.enable = false;
		if(image != null) {
			image.enabled = false;
		}
	}
}
