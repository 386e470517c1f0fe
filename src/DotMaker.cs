/*
 * Builds an endless upward track from segment prefabs placed end to end ahead of the camera, and
 * destroys old segments once they fall behind. Each frame, generateSegments adds at most one
 * segment at the previous segment's "end" child. pickSegment draws a type from the transitionProbs
 * row of the last type, then pickPath, pickRegion or pickBonus chooses a weighted prefab after
 * filter drops locked or off-screen candidates. addDots feeds a dot total that mapDotsToLevel
 * turns into a level. A level-up sets an unlocked segment that is forced next behind a checkpoint,
 * and every branchInterval non-branch dots a side branch is requested.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DotMaker : MonoBehaviour {
	public const string BRANCH_LEFT = "branchleft";
	public const string BRANCH_RIGHT = "branchright";

	private const float REGION_PROB = 0.3f;
	private const float BONUS_PROB = 0.4f;
	private const float PADDING = 0.4f;

	/// <summary>
	/// Wraps one row of transitionProbs so the jagged table can be serialized; pickSegment reads
	/// three entries from the row chosen by the last segment type.
	/// </summary>
	[Serializable]
	public class Probability {
		public float[] prob;
	}

	public GameObject startPathPrefab;
	public GameObject padSegment;
	public GameObject checkpointDot;
	public TextMesh startCheckpoint;
	public GameObject[] pathPrefabs;
	public GameObject[] regionPrefabs;
	public GameObject[] bonusPrefabs;
	public GameObject[] pathPrefabsZen;
	public GameObject[] leftBranchPrefabs;
	public GameObject[] rightBranchPrefabs;
	public float regionProb = REGION_PROB;
	public float bonusProb = BONUS_PROB;
	public float[] regionPrefs;
	public float[] bonusPrefs;
	public float[] branchPrefs;
	public Probability[] transitionProbs;
	public int[] dotLevels;
	public int[] dotLevelsTimed;
	public int[] dotLevelsScore;
	public int[] dotLevelsZen;
	public int branchInterval = 30;

	private float genRadius;
	private float removeRadius;
	private float shiftOffset;
	/// <summary>
	/// Running dot offset that updateOffsets hands to each new segment.
	/// </summary>
	private int curOffset;
	private int segmentMax;
	private int lastSegmentIndex;
	private int lastDotIndex;
	private LinkedList<GameObject> activeSegments = new LinkedList<GameObject>();
	private GameObject curSegment;
    private int curLevel = 1; 
    private GameObject lastPath;
	private int totalDots;
	/// <summary>
	/// Non-branch dots gathered since the last branch request; reset to 0 when it reaches
	/// branchInterval.
	/// </summary>
	private int dotKitty;
	private float topPosition;
	private float leftBound;
	private float rightBound;
	private float curEndX;
	/// <summary>
	/// Stays true until addBranch manages to attach a branch, so a request carries over to later
	/// segments.
	/// </summary>
	private bool genBranch;
	private int branchCount;
	private int lastRegionIndex;
	private int lastBonusIndex;
	private int lastBranchIndex;
	private SegmentControl.SegmentType lastType;
	private SegmentControl.SegmentType unlockedSegmentType;
	/// <summary>
	/// -1 means no unlock is pending; otherwise it is an index into regionPrefabs or pathPrefabs,
	/// as unlockedSegmentType says.
	/// </summary>
	private int unlockedSegmentIndex = -1;

	// Use this for initialization
	void Start () {
		// With orthographicSize 5 and aspect 0.5625 this gives 5 × 1.25 + 0.5 = 6.75, a
		// removeRadius of 8.75 and bounds of ±2.4125 after the 0.4 padding.
		genRadius = Camera.main.orthographicSize * Mathf.Sqrt (1 + Camera.main.aspect) + 0.5f;
		removeRadius = genRadius + 2f;
		rightBound = Camera.main.orthographicSize * Camera.main.aspect - PADDING;
		leftBound = -rightBound;
		print ("Bounds are : " + rightBound);

		if (DataManager.instance.playMode == DataManager.PlayMode.ZEN) {
			// Zen play swaps the path pool, so all later path filtering and unlock searches use
			// the Zen prefabs.
			pathPrefabs = pathPrefabsZen;
		}

		// determine level based on number of dots
		curLevel = mapDotsToLevel ();
		print ("Current level is " + curLevel);
		startCheckpoint.text = "" + curLevel;

		// The pad segment already in the scene seeds the list, so generateSegments has an end
		// point to build from.
		activeSegments.AddLast (padSegment);
		curSegment = padSegment;
		forceUnlockedSegment (curLevel);

		// Each generateSegments call adds at most one segment, so this loop pre-fills up to five
		// segments before the first frame.
		for (int i = 0; i < 5; ++i) {
			generateSegments ();
		}
	}

	// Update is called once per frame
	void Update () {
		generateSegments ();
		removeSegments ();
	}

	public void setMissed(int upper, int lower) {
		foreach (GameObject obj in activeSegments) {
			if (obj.transform.childCount > 0) {
				obj.BroadcastMessage ("addWeightDelayed", new DotControl.Range (upper, lower));
			}
		}
	}

	public bool addDots(int count, bool isBranch = false) {
		totalDots += count;

		if (!isBranch) {
			dotKitty += count;
		}

		// With branchInterval 30, three adds of 12 bring the kitty to 36, which requests a branch
		// and resets it to 0, dropping the extra 6.
		if (dotKitty >= branchInterval) {
			dotKitty = 0;
			genBranch = true;
		}

		return updateLevel ();
    }

	/// <summary>
	/// Reports whether the dot total has passed a new threshold, without changing curLevel.
	/// </summary>
	public bool isLevelUp() {
		int level = mapDotsToLevel ();
		return level > curLevel;
	}

	public int getCurLevel() {
		return curLevel;
	}

	public int getMaxLevels() {
		switch (DataManager.instance.playMode) {
		case DataManager.PlayMode.ENDLESS: return dotLevelsScore.Length;
		case DataManager.PlayMode.TIMED: return dotLevelsTimed.Length;
		case DataManager.PlayMode.ZEN: return dotLevelsZen.Length;
		default: return 0;
		}
	}

	/// <summary>
	/// Reads the endless thresholds against the saved best count in every play mode. Index 0 is
	/// skipped. Returns the first later threshold above the best count, or -1 when none is above it
	/// or the array is null.
	/// </summary>
	public int dotsToNextLevel () {
		int highScore = -1;

		if (dotLevelsScore != null) {
			int bestDots = DataManager.instance.bestDotCount;
			for (int i = 1; i < dotLevelsScore.Length; ++i) {
				if (dotLevelsScore[i] > bestDots) {
					highScore = dotLevelsScore [i];
					break;
				}
			}
		}

		return highScore;
	}

	/// <summary>
	/// Same scan as dotsToNextLevel, but returns the level index instead of its threshold.
	/// </summary>
	public int nextLevel () {
		int level = -1;

		if (dotLevelsScore != null) {
			int bestDots = DataManager.instance.bestDotCount;
			for (int i = 1; i < dotLevelsScore.Length; ++i) {
				if (dotLevelsScore[i] > bestDots) {
					level = i;
					break;
				}
			}
		}

		return level;
	}

	public int highScoreForLevel (int level) {
		if (level >= 0 && level < dotLevelsScore.Length) {
			return dotLevelsScore [level];
		}

		return -1;
	}

	/// <summary>
	/// Prefers a region prefab for the level and falls back to a path prefab; if neither matches,
	/// any pending unlock is left as it was.
	/// </summary>
	public void forceUnlockedSegment (int level) {
		int segmentIndex = searchSegment (regionPrefabs, level);
		SegmentControl.SegmentType type = SegmentControl.SegmentType.REGION;

		if (segmentIndex == -1) {
			segmentIndex = searchSegment (pathPrefabs, level);
			type = SegmentControl.SegmentType.PATH;
		}

		if (segmentIndex != -1) {
			unlockedSegmentIndex = segmentIndex;
			unlockedSegmentType = type;
		}
	}

	public int getBranchCount() {
		return branchCount;
	}

	/// <summary>
	/// Returns the index of the first prefab whose SegmentControl level equals curLevel, or -1.
	/// </summary>
	private int searchSegment(GameObject[] prefabs, int level) {
		int index = -1;

		for (int i = 0; i < prefabs.Length; ++i) {
			SegmentControl control = prefabs [i].GetComponent<SegmentControl> ();

			if (control != null && control.level == curLevel) {
				index = i;
				break;
			}
		}

		return index;
	}

	/// <summary>
	/// Updates the level based on the dot count. Returns true if the 
	/// level has increased
	/// </summary>
	private bool updateLevel () {
		bool leveledUp = false;
		int newLevel = mapDotsToLevel ();

		// Only an increase is applied, so the level never goes down.
		if (newLevel > curLevel) {
			curLevel = newLevel;
			leveledUp = true;

			forceUnlockedSegment (newLevel);
		}

		return leveledUp;
	}

	private void generateSegments () {
		// Builds a segment only when the newest segment's end lies below the camera's y plus
		// genRadius.
		float lastHeight = Camera.main.transform.position.y + genRadius;
		GameObject lastSegment = activeSegments.Last.Value;
		Transform lastPosition = lastSegment.transform.Find ("end");

		if (lastPosition.position.y < lastHeight) {
			lastSegment = makeSegment (lastPosition.position);
			lastPosition = lastSegment.transform.Find ("end");
			// curEndX is the horizontal point from which filter checks the next candidates against
			// the screen bounds.
			topPosition = lastPosition.position.y;
			curEndX = lastPosition.position.x;
			updateOffsets (lastSegment, lastPosition);
		}
	}

	private GameObject makeSegment(Vector3 position) {
		bool hadPath = lastPath != null;
		GameObject prefab = pickSegment ();

		// pickSegment returns null when no candidate fits, and the start path is used instead.
		if (prefab == null) {
			print ("prefab is null!");
			prefab = startPathPrefab;
		}

		// A checkpoint is placed before the first segment after an unlock and shifts the spawn
		// point to the checkpoint's end. hadPath, read before pickSegment sets lastPath, is false
		// only for the first path, which keeps a checkpoint from appearing at the very start.
		if (unlockedSegmentIndex != -1 && hadPath) {
			position = addCheckpoint (position);
			unlockedSegmentIndex = -1;
		}

		GameObject newSegment = Instantiate (prefab, position, Quaternion.identity);
		print ("Make segment " + newSegment.name);
		activeSegments.AddLast (newSegment);

		curSegment = newSegment;

		// If the branch can't be attached, genBranch stays set and the next segment tries again.
		if (genBranch && addBranch (newSegment)) {
			branchCount++;
			genBranch = false;
		}

		return newSegment;
	}

	private bool addBranch (GameObject segment) {
		bool canAdd = false;
		float branchPick = UnityEngine.Random.Range (0f, 1f);
		// One draw picks both the child and the matching prefab array: 0.5 or less takes the right
		// side.
		Transform branch = segment.transform.Find (branchPick <= 0.5f ? BRANCH_RIGHT : BRANCH_LEFT);
		GameObject[] branchPrefabs = branchPick <= 0.5f ? rightBranchPrefabs : leftBranchPrefabs;

		// Segments without that branch child return false.
		if (branch != null) {
			List<SegmentControl.SegmentInfo> list = filter (branchPrefabs, branchPrefs, branch.position.x);

			if (list.Count > 0) {
				GameObject sel = pick (list).segmentPrefab;
				GameObject newSegment = Instantiate (sel, branch.position, Quaternion.identity);
				SegmentControl content = newSegment.GetComponent<SegmentControl> ();
				DotControl control = branch.gameObject.GetComponent<DotControl> ();
				print ("add branch " + sel.name);

				if (content != null && control != null) {
					// The branch's dots are numbered from the branch point's own index, and the
					// branch segment's score is copied to the branch point.
					control.branchScore = content.branchScore;
					newSegment.BroadcastMessage ("setOffset", control.getIndex ());
				}

				// Parenting to the branch point means the branch is destroyed along with its
				// segment.
				newSegment.transform.parent = branch;
				branch.gameObject.SetActive (true);
				canAdd = true;
			} else {
				print ("Could not fit into " + segment.name);
			}
		}

		return canAdd;
	}

	private Vector3 addCheckpoint(Vector3 position) {
		GameObject minicheck = Instantiate (checkpointDot, position, Quaternion.identity);
		// The new segment is not in the list yet, so Last is still the previous segment, which
		// then owns the checkpoint.
		GameObject lastSegment = activeSegments.Last.Value;

		if (lastSegment != null) {
			minicheck.transform.parent = lastSegment.transform;
		}

		minicheck.SetActive (true);
		CheckpointControl control = minicheck.GetComponent<CheckpointControl> ();
		control.setCheckpoint (curLevel);
		// The next segment is placed where the checkpoint ends instead of at the previous end.
		return control.getEndPosition ();
	}

	private GameObject pickSegment() {
		GameObject prefab = null;
		int lastIndex = (int) lastType;
		float pick = UnityEngine.Random.Range (0f, 1f);
		float total = 0f;
		int curIndex;

		// Cumulative draw over the last type's row: with a row of 0.5, 0.3, 0.2 and a pick of 0.7,
		// the sum reaches 0.8 at index 1.
		for (curIndex = 0; curIndex < 3; ++curIndex) {
			total += transitionProbs [lastIndex].prob [curIndex];

			if (total >= pick) {
				break;
			}
		}

		// Index 0 is used when the row sums to less than the draw, and for every pick before the
		// first path is placed.
		if (curIndex > 2 || lastPath == null) {
			curIndex = 0;
		}

		SegmentControl.SegmentType type = (SegmentControl.SegmentType) curIndex;

		// After the first path, a pending unlock overrides the drawn type; it stays pending until
		// makeSegment places its checkpoint.
		if (unlockedSegmentIndex != -1 && lastPath != null) {
			type = unlockedSegmentType;
		}
		
		switch (type) {
		case SegmentControl.SegmentType.PATH:
			if (unlockedSegmentIndex != -1 && lastPath != null) {
				// lastPath is not updated for a forced path, so the next path pick still uses the
				// previous path's preferences.
				prefab = pathPrefabs [unlockedSegmentIndex];
			} else {
				prefab = pickPath ();
			}
			break;
		case SegmentControl.SegmentType.REGION:
			if (unlockedSegmentIndex != -1 && lastPath != null) {
				prefab = regionPrefabs [unlockedSegmentIndex];
			} else {
				prefab = pickRegion ();
			}
			break;
		case SegmentControl.SegmentType.BONUS:
			prefab = pickBonus ();
			break;
		}

		// Kept as the row index into transitionProbs for the next pick.
		lastType = type;
		return prefab;
	}

	private GameObject pickBonus() {
		float[] prefs = bonusPrefs;
		// Weights come from the previous bonus prefab's own segmentPrefs when it has any,
		// otherwise from bonusPrefs; lastBonusIndex starts at 0.
		SegmentControl lastSegment = bonusPrefabs [lastBonusIndex].GetComponent<SegmentControl> ();

		if (lastSegment != null && lastSegment.segmentPrefs != null && lastSegment.segmentPrefs.Length > 0) {
			prefs = lastSegment.segmentPrefs;
		}

		List<SegmentControl.SegmentInfo> list = filter (bonusPrefabs, prefs, curEndX);

		if (list.Count > 0) {
			SegmentControl.SegmentInfo p = pick (list);
			lastBonusIndex = p.index;
			return p.segmentPrefab;
		}

		return null;
	}

	private GameObject pickRegion() {
		float[] prefs = regionPrefs;
		// Same scheme as pickBonus, using the previous region's segmentPrefs or else regionPrefs.
		SegmentControl lastSegment = regionPrefabs [lastRegionIndex].GetComponent<SegmentControl> ();

		if (lastSegment != null && lastSegment.segmentPrefs != null && lastSegment.segmentPrefs.Length > 0) {
			prefs = lastSegment.segmentPrefs;
		}

		List<SegmentControl.SegmentInfo> list = filter (regionPrefabs, prefs, curEndX);

		if (list.Count > 0) {
			SegmentControl.SegmentInfo p = pick (list);
			lastRegionIndex = p.index;
			return p.segmentPrefab;
		}

		return null;
	}

	private GameObject pickPath() {
		GameObject prefab = null;

		// The first path is always the start prefab, with no filtering; later paths are weighted
		// by the previous path's segmentPrefs.
		if (lastPath == null) {
			prefab = startPathPrefab;
			lastPath = startPathPrefab;
		} else {
			SegmentControl lastSegment = lastPath.GetComponent<SegmentControl> ();
			List<SegmentControl.SegmentInfo> list = filter (pathPrefabs, lastSegment.segmentPrefs, curEndX);

			if (list.Count > 0) {
				prefab = pick (list).segmentPrefab;
				lastPath = prefab;
			}
		}

		return prefab;
	}

	/// <summary>
	/// prefs runs parallel to input, and entries past the end of the shorter array are ignored.
	/// </summary>
	private List<SegmentControl.SegmentInfo> filter(GameObject[] input, float[] prefs, float mid) {
		float total = 0f;
		List<SegmentControl.SegmentInfo> list = new List<SegmentControl.SegmentInfo> ();

		if (prefs != null) {
			for (int i = 0; i < input.Length && i < prefs.Length; ++i) {
				SegmentControl control = input [i].GetComponent<SegmentControl> ();

				// segment must be unlocked and have a non-zero probability
				if (control != null && control.level <= curLevel && prefs [i] > 0) {
					// check if it fits inside the bounds of the screen
					if (mid + control.rightBound <= rightBound &&
					    mid - control.leftBound >= leftBound) {
						SegmentControl.SegmentInfo info = new SegmentControl.SegmentInfo (input [i]);
						info.index = i;
						info.prob = prefs[i];
						list.Add (info);
						total += prefs[i];
					}
				}
			}

			// normalize probabilities
			if (total > 0 && list.Count > 0) {
				for (int i = 0; i < list.Count; ++i) {
					list [i].prob /= total;
				}
			}
		} else {
			print ("prefs is null!");
		}

		return list;
	}

	/// <summary>
	/// Roulette draw over the normalized weights. choice is set before the test, so rounding that
	/// leaves the sum under the draw yields the last item, and an empty list yields null.
	/// </summary>
	private SegmentControl.SegmentInfo pick(List<SegmentControl.SegmentInfo> list) {
		SegmentControl.SegmentInfo choice = null;
		float pick = UnityEngine.Random.Range (0f, 1f);
		float total = 0;
		foreach (SegmentControl.SegmentInfo info in list) {
			total += info.prob;
			choice = info;

			if (total >= pick) {
				break;
			}
		}

		return choice;
	}

	private void updateOffsets(GameObject segment, Transform end) {
		// The segment receives the offset as it stood before it, then the end's dot index is
		// added: with offset 0 and an end index of 10, this segment gets 0 and the next gets 10.
		int dotsIndex = end.gameObject.GetComponent<DotControl> ().getIndex ();
		segment.BroadcastMessage ("setOffset", curOffset);
		curOffset += dotsIndex;
	}

	private void removeSegments() {
		if (activeSegments.Count > 0) {
			// Measured from this object's position, not the camera's; each call removes at most
			// the oldest segment, the pad segment included.
			float marker = transform.position.y - removeRadius;
			GameObject first = activeSegments.First.Value;
			Transform end = first.transform.Find ("end");

			if (end.position.y < marker) {
				activeSegments.RemoveFirst ();
				Destroy (first);
			}
		}
	}

	public float getTopPosition() {
		return topPosition;
	}

	private int mapDotsToLevel() {
		int dots;
		int[] list;

		// Every mode counts totalDots; only the threshold array differs.
		if (DataManager.instance.playMode == DataManager.PlayMode.ENDLESS) {
			dots = totalDots;
			list = dotLevelsScore;
		} else if (DataManager.instance.playMode == DataManager.PlayMode.ZEN) {
			dots = totalDots;
			list = dotLevelsZen;
		} else {
			dots = totalDots;
			list = dotLevelsTimed;
		}

		// The level is the highest index i ≥ 1 whose threshold is at most the dot total, and never
		// below 1: thresholds 0, 10, 25, 50 give level 2 for 30 dots and level 1 for 5 dots.
		int level = 1;
		if (list != null) {
			for (int i = 1; i < list.Length; ++i) {
				if (list [i] > dots) {
					break;
				}

				level = i;
			}
		}

		return level;
	}
}
