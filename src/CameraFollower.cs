/*
 * Moves the camera upward toward a target while the player holds Fire1, and drives the background
 * colour. Each LateUpdate eases the camera's y toward the target's y minus offset, and does so
 * faster as the dot count grows. It then either fades the background to a game-over colour or
 * cycles through sweepBgColors. gameOver flashes a colour, enables the collider and switches to
 * the fade, which also stops following.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraFollower : MonoBehaviour {

	public float minDiff = 1.0f;
	public float followSpeed = 0.5f;
	
	public GameObject target;
	public float offset = -3.0f;
	public float fadeSpeed = 2.0f;
	public Color gameOverBgColor = Color.yellow;
	public Color gameOverFadeColor = Color.gray;
	public bool enableBgColorSweep = true;
	public float sweepInterval = 5.0f;
	public float sweepSpeed = 0.08f;
	public float timeFactorTimed = 0.2f;
	public float timeFactor = 0.01f;
	public bool enableSpeedUp = true;
	public Color[] sweepBgColors;

	private bool isGameOver = false;
	private Color toColor = Color.white;
	private float interval;
	private int sweepIndex = 0;

	void Start () {
		if(enableBgColorSweep && sweepBgColors != null && sweepBgColors.Length > 0)
			toColor = sweepBgColors[sweepIndex];
	}

	void LateUpdate(){
		float x = transform.position.x;
		float y = transform.position.y;

		if(target != null){
			// This is the distance from the camera to its aim point. With offset -3 the aim is 3
			// units above the target, and following starts only once this distance exceeds
			// minDiff.
			float input = target.transform.position.y - transform.position.y - offset;

			bool isTouching = false;
			if(Input.touchCount > 0) {
                // A first touch over a UI element blocks following, so pressing buttons does not
                // scroll the view.
                isTouching = EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
            }

			if(input > minDiff && Input.GetButton("Fire1") && !isGameOver && !isTouching) {
				float fac = 0.0f;
				
				if(enableSpeedUp && DataManager.instance.dotCount > 0) {
					// The speed-up grows with the log of the count. 100 dots gives 2, so fac is
					// 0.02 normally or 0.4 in timed mode, which scales the lerp rate by 1.02 or
					// 1.4.
					float db = Mathf.Log10(DataManager.instance.dotCount);
                    fac = db *(DataManager.instance.playMode == DataManager.PlayMode.TIMED ? timeFactorTimed : timeFactor);
				}

				y = Mathf.Lerp(transform.position.y, target.transform.position.y - offset, Time.deltaTime * followSpeed * (1+fac));
				transform.position = new Vector3(x, y, transform.position.z);				
			}
		}

		if(isGameOver) {
			Camera.main.backgroundColor = (Color.Lerp(Camera.main.backgroundColor, gameOverFadeColor, Time.deltaTime * fadeSpeed));
		}else if(enableBgColorSweep && sweepBgColors != null && sweepBgColors.Length > 0) {
			interval += Time.deltaTime;

			if(interval >= sweepInterval) {
				interval = 0.0f;
				sweepIndex = (sweepIndex+1) % sweepBgColors.Length;
				Color c = sweepBgColors[sweepIndex];
				// Aims past the next colour by reflecting the current background through it, so
				// the slow lerp passes through that colour. For example, a channel at 0.2 with
				// sweep colour 0.5 is aimed at 0.8.
				toColor = 2*c - Camera.main.backgroundColor;
			}
			
			Camera.main.backgroundColor = (Color.Lerp(Camera.main.backgroundColor, toColor, Time.deltaTime * sweepSpeed));
		}

	}

	private void sweepColors(bool enable) {
		enableBgColorSweep = enable;
	}

	private void gameOver() {
		Camera.main.backgroundColor = gameOverBgColor;
		if(GetComponent<Collider2D>() != null)
			GetComponent<Collider2D>().enabled = true;
		isGameOver = true;
	}
}
