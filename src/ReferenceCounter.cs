/*
 * Keeps its GameObject active while enable calls outnumber disable calls. Extra disables push the
 * count below zero, so more enables are then needed before it shows again.
 */
using UnityEngine;

public class ReferenceCounter : MonoBehaviour {
	private int refCount = 0;

	public void enable() {
		refCount++;
		if (refCount > 0) {
			this.gameObject.SetActive(true);
		}
	}


	public void disable() {
		refCount--;
		if (refCount <= 0) {
			this.gameObject.SetActive(false);
		}
	}
}
