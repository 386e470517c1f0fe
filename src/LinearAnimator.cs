/*
 * Moves the object back and forth along x or y on a sine wave around its starting local position.
 * offset shifts the centre, range sets the amplitude and frequency sets the cycles per second.
 */
using UnityEngine;

public class LinearAnimator : MonoBehaviour {
	public enum Orientation {HORIZONTAL, VERTICAL};
	
	public Orientation orientation;
	
	public float frequency = 0.4f;
	
	public float range = 2f;
	
	public float phase;
	
	public float offset;
	
	private float theta;
	
	private Vector3 originalPos;

	// Use this for initialization
	void Start () {
		// phase is given in degrees.
		theta = Mathf.Deg2Rad * phase;
		originalPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		theta += 2 * Mathf.PI * frequency * Time.deltaTime;
		// Wraps the angle so it stays bounded.
		if(theta > 2 * Mathf.PI) {
			theta -= 2 * Mathf.PI;
		}
		// The displacement along whichever axis orientation selects.
		float displacement = offset + range * Mathf.Sin(theta);
		switch(orientation) {
		case Orientation.HORIZONTAL:
			transform.localPosition = new Vector3(displacement, 0, 0) + originalPos;
			break;
		case Orientation.VERTICAL:
			transform.localPosition = new Vector3(0, displacement, 0) + originalPos;
			break;
		}
	}
}
