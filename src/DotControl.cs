/*
 * Controls one dot sprite: its colour, visibility and state as the player visits or misses it.
 * Start applies the global colour from DataManager and marks the dot active. visit, appear and the
 * drop methods run directly or after a delay of localIndex times an interval, which staggers them
 * along a group. A visited dot with triggerAppear broadcasts appearDelayed to its parent's
 * hierarchy.
 */
using System;
using UnityEngine;

public class DotControl : MonoBehaviour
{
    /// <summary>
    /// Bounds of global indices; addWeightDelayed treats both ends as inclusive.
    /// </summary>
    public struct Range
    {
        public int upper;
        public int lower;

        public Range(int upper, int lower)
        {
            this.upper = upper;
            this.lower = lower;
        }
    }

    public enum DotType
    {
        REGULAR,
        CHECKPOINT,
    };

	public enum State {
		INACTIVE, ACTIVE, VISITED, MISSED
	};

    private const float BLOOM_INTERVAL = 0.1f;
    
    private const float DROP_INTERVAL = 0.05f;
    public float bloomInterval = BLOOM_INTERVAL;

    public int localIndex;
    public int groupCount;

    public Color visitedColor, missedColor;

    public bool overrideColors = true;

    public bool invisibleInitially = false;
    public bool triggerAppear = false;

    public DotType dotType;
    public int indexOffset;

    private SpriteRenderer spriteRenderer;
	private Color initColor;

	public State state;

    public int branchScore;
	
    /// <summary>
    /// When overrideColors is set, the inspector colours are replaced: missed becomes red, and
    /// visited becomes the camera background darkened 40% toward black.
    /// </summary>
    void Start()
    {
        spriteRenderer = (SpriteRenderer)GetComponent<Renderer>();
        if (overrideColors)
        {
            spriteRenderer.color = DataManager.instance.globalDotColor;
            missedColor = Color.red;
            visitedColor = Color.Lerp(Camera.main.backgroundColor, Color.black, 0.4f);
        }

        if (invisibleInitially)
        {
            Color color = spriteRenderer.color;
            color.a = 0f;
            spriteRenderer.color = color;
        }

		state = DotControl.State.ACTIVE;
	}

    /// <summary>
    /// Reapplies the global colour each frame so active dots follow changes to it; dots flagged
    /// invisibleInitially are skipped, so this never resets their alpha.
    /// </summary>
    void Update()
    {
        if (overrideColors && state == State.ACTIVE && !invisibleInitially)
        {
            spriteRenderer.color = DataManager.instance.globalDotColor;
        }
    }

	public bool isVisited
	{
		get { return state == State.VISITED;}
	}

	/// <summary>
	/// Global index: for example, localIndex 3 in a group with offset 10 gives 13.
	/// </summary>
	public int getIndex() {
		return localIndex + indexOffset;
	}

	public void setOffset (int offset) {
		indexOffset = offset;
	}

    public int getOffset ()
    {
        return indexOffset;
    }

	/// <summary>
	/// Moves the current colour 40% toward white when the index matches, so repeated calls brighten
	/// it further.
	/// </summary>
	public void highlight(int index) {
        if (index == getIndex() && !isVisited)
        {
            spriteRenderer.color = Color.Lerp(spriteRenderer.color, Color.white, 0.4f);
        }
	}

    /// <summary>
    /// Example with upper 12 and lower 8: index 10 drops after localIndex × 0.05 s and is marked
    /// missed at once, index 5 only drops, and index 14 is untouched.
    /// </summary>
    public void addWeightDelayed(Range range)
    {
        if (getIndex() <= range.upper) {
               Invoke("addWeight", localIndex * DROP_INTERVAL);

            if (getIndex() >= range.lower)
            {
                setMissed();
            }
        }
        
    }

    /// <summary>
    /// Adding a Rigidbody2D puts the dot under 2D physics, so it falls.
    /// </summary>
    public void addWeight()
    {
        gameObject.AddComponent<Rigidbody2D>();
    }
    
    public void appearDelayed()
    {
        Invoke("appear", localIndex * bloomInterval);
    }

    public void appear()
    {
        if (!isVisited)
        {
            Color color = spriteRenderer.color;
            color.a = 1f;
            spriteRenderer.color = color;
        }
    }
    
    public void visitDelayed()
    {
        Invoke("visit", localIndex * BLOOM_INTERVAL);
    }

	/// <summary>
	/// Returns the index even for an already visited dot; the state check ensures the sparkle,
	/// recolour and broadcast happen only on the first visit.
	/// </summary>
	public int visit()
	{
		if (!isVisited) {
            state = DotControl.State.VISITED;
            sparkle();
            spriteRenderer.color = visitedColor;
			if (transform.childCount > 0) {
				Transform score = transform.Find ("score");
                if (score != null)
                {
                    score.gameObject.SetActive(true);
                }
			}
            if (triggerAppear)
            {
                if (transform.parent != null)
                {
                    GameObject parent = transform.parent.gameObject;
                    if (parent != null)
                        parent.BroadcastMessage("appearDelayed", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        return getIndex();
	}

    private void sparkle()
    {
        if (DataManager.instance.particleSparkle != null)
        {
            ParticleSystem part = Instantiate(DataManager.instance.particleSparkle, transform.position, Quaternion.identity);
            part.startColor = spriteRenderer.color;
            Destroy(part.gameObject, part.startLifetime);
        }
    }

    public void setMissed()
	{
		if (!isVisited) {
            spriteRenderer.color = missedColor;
			state = DotControl.State.MISSED;
		}
	}

	/// <summary>
	/// Recolours only dots with lower ≤ index &lt; upper; unlike setMissed(), it leaves state
	/// unchanged.
	/// </summary>
	public void setMissed(int lower, int upper) {
		print ("missed "+getIndex());
		if (!isVisited && getIndex() >= lower && getIndex() < upper) {
			spriteRenderer.color = missedColor;
		}
	}
}
