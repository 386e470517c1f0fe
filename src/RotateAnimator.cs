/*
 * Spins the object about its forward axis at a speed that swings sinusoidally around
 * degreesPerSecond.
 */
using UnityEngine;
using UnityEngine.UI;

public class RotateAnimator : MonoBehaviour {
	public float degreesPerSecond = 90.0f;

    public float modulation = 0.5f;
    public float modulationFreq = 0.5f;
    public float modulationPhase = 0.0f;
    private float theta;

	// Use this for initialization
	void Start () {
        // modulationPhase is given in degrees; theta is kept in radians.
        theta = Mathf.Deg2Rad * modulationPhase;
    }
	
	// Update is called once per frame
	void Update () {
        rotate();
    }

    private void rotate()
    {
        // theta advances 2π·modulationFreq per second and wraps past 2π to stay small. With 90,
        // 0.5 and 0.5, the speed swings between 45 and 135 degrees per second over a 2-second
        // cycle.
        theta += 2.0f * Mathf.PI * modulationFreq * Time.deltaTime;
        if (theta > 2.0f * Mathf.PI)
        {
            theta -= 2.0f * Mathf.PI;
        }

        transform.Rotate(Vector3.forward, Time.deltaTime*degreesPerSecond*(1.0f + modulation*Mathf.Sin(theta)));
    }
}
