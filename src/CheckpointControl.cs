/*
 * Shows a checkpoint number on an optional text mesh and reports its end position.
 */
using UnityEngine;

public class CheckpointControl : MonoBehaviour {

	public TextMesh checkpointText;
	public Transform endTransform;

	public void setCheckpoint(int value) {
		if(checkpointText != null)
			checkpointText.text = "" + value;
	}

	public Vector3 getEndPosition() {
		return endTransform.position;
	}
}
