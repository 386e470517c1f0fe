/*
 * Turns the sprite to hitColor when hit is called.
 */
using UnityEngine;

public class CrossControl : MonoBehaviour {

	private SpriteRenderer spriteRenderer;
	public Color hitColor = Color.red;

	// Use this for initialization
	void Start () {
		// The cast fails unless the renderer is a SpriteRenderer, and hit needs Start to have run
		// first.
		spriteRenderer = (SpriteRenderer)GetComponent<Renderer>();
	}

	public void hit() {
		print("hit()");
		spriteRenderer.color = hitColor;
	}
}
