using UnityEngine;

/*
SegmentControl is attached to every segment prefab, which means it associtates information with a prefab directly.
*/
public class SegmentControl : MonoBehaviour {

	/// <summary>
	/// Serializable so it can be edited in the inspector. getSegmentControl needs the prefab to
	/// carry a SegmentControl, or it returns null.
	/// </summary>
	[System.Serializable]
	public class SegmentInfo
	{
		public GameObject segmentPrefab;

		public float prob;
		public int index;

		public SegmentInfo(GameObject prefab)
		{
			this.segmentPrefab = prefab;
		}

		public SegmentControl getSegmentControl()
		{
			return segmentPrefab.GetComponent<SegmentControl>();
		}

	}

	public enum SegmentType
	{
		PATH,
		REGION,
		BONUS,
		BRANCH
	}

	/// <summary>
	/// Bounds and end point describe the segment's extent and where the next segment attaches.
	/// segmentPrefs and level are set per prefab.
	/// </summary>
	public SegmentType segmentType;

	public float leftBound;
	public float rightBound;

	public float endX;
	public float endY;

	public int level = 1;

	public float[] segmentPrefs;

	// for branches only
	public int branchScore;

	// Use this for initialization
	void Start () {
	
	}
	
	public void addWeightDelayed(DotControl.Range range) {

	}
}
