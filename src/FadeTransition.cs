/*
 * Shows a screen by fading its CanvasGroup in along fadeCurve, timed from the enter call. It hides
 * the screen either at once or, with hasFadeOut, by fading along the inverted curve for
 * fadeOutDuration before deactivating. optScreen's counter is enabled on enter and disabled on
 * hide, unless hideOptScreen is passed.
 */
using UnityEngine;

public class FadeTransition : Transition {
	public enum State { HIDDEN, SHOWN };

	public AnimationCurve fadeCurve;
	public float fadeOutDuration = 0.3f;
	public bool hasFadeOut;
	public ReferenceCounter optScreen;
	public CanvasGroup canvas;

	private float startTime;
	private State state;
	private bool hideOptScreen;

	// Update is called once per frame
	void Update () {
		float diff = Time.time - startTime;

		if (state == State.SHOWN) {
			// While shown, alpha keeps following the curve every frame; it is the curve's own end
			// value that holds it steady.
			canvas.alpha = fadeCurve.Evaluate (diff);
		} else if (state == State.HIDDEN) {
			canvas.alpha = 1f - fadeCurve.Evaluate (diff);

			// Deactivation waits for fadeOutDuration, not for the curve's length.
			if (diff > fadeOutDuration) {
				if (!hideOptScreen && optScreen != null) {
					optScreen.disable ();
				}

				gameObject.SetActive (false);
			}
		}
	}

	public override void enter(bool hideOptScreen = false) {
		if (optScreen != null && !hideOptScreen) {
			optScreen.enable ();
		}

		state = State.SHOWN;
		gameObject.SetActive (true);
		startTime = Time.time;
		canvas.alpha = 0f;
	}

	public override void exit(bool hideOptScreen = false) {
		// With a fade-out, optScreen is disabled when the fade ends, unless hideOptScreen.
		if (hasFadeOut) {
			startTime = Time.time;
			state = State.HIDDEN;
			this.hideOptScreen = hideOptScreen;
		} else {
			if (!hideOptScreen && optScreen != null) {
				optScreen.disable ();
			}

			gameObject.SetActive (false);
		}
	}
}
