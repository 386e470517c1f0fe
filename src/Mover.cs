using UnityEngine;

/// <summary>
/// Has no behaviour; speedUpDuration and speedUpInterval are unused here.
/// </summary>
public class Mover : MonoBehaviour {
	public float speedUpDuration = 10; // seconds
	
	private float speedUpInterval;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void FixedUpdate () {
	}
}
