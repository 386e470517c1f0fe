/*
 * Drives the score screen. updateScore records the selected play mode, shows that mode's best
 * score and the lifetime dot count, and tints the three mode buttons with the active or inactive
 * colors. The leaderboard and share actions later reuse the recorded mode. Every UI reference is
 * null-checked, so any of them may be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreControl : MonoBehaviour {

	public Button timedButton;
	public Button endlessButton;
    public Button zenButton;
	public Text highScoreText;
	public Text lifetimeScoreText;
	public ColorBlock activeColors;
	public ColorBlock inactiveColors;

	private SocialControl socialControl;

	private DataManager.PlayMode selectedPlayMode = DataManager.PlayMode.ENDLESS;

	// Use this for initialization
	void Start () {
		updateScore (DataManager.PlayMode.ENDLESS);
		// socialControl is looked up after the first updateScore, which does not need it.
		// showLeaderBoards and showAchievements rely on a SocialControl sitting on the same
		// GameObject.
		socialControl = GetComponent<SocialControl> ();

	}

	public void updateTimedScore() {
		updateScore (DataManager.PlayMode.TIMED);
	}

	public void updateEndlessScore() {
		updateScore (DataManager.PlayMode.ENDLESS);
	}

    public void updateZenScore()
    {
        updateScore(DataManager.PlayMode.ZEN);
    }

	/// <summary>
	/// A mode outside TIMED, ENDLESS and ZEN, such as NONE, still becomes the selected mode, but it
	/// leaves score at 0 and the button colors unchanged.
	/// </summary>
	public void updateScore(DataManager.PlayMode mode) {
		int score = 0;
		int lifetimeScore = DataManager.instance.lifetimeDotCount;
		this.selectedPlayMode = mode;
		switch (mode) {
		case DataManager.PlayMode.TIMED:
			score = DataManager.instance.bestTimedDotCount;
			if (timedButton != null) {
				timedButton.colors = activeColors;
			}
			if (endlessButton != null) {
				endlessButton.colors = inactiveColors;
			}
			if (zenButton != null)
			{
                zenButton.colors = inactiveColors;
			}
			break;
		case DataManager.PlayMode.ENDLESS:
			score = DataManager.instance.bestDotCount;
			if (timedButton != null) {
				timedButton.colors = inactiveColors;
			}
			if (endlessButton != null) {
				endlessButton.colors = activeColors;
			}
			if (zenButton != null)
			{
                zenButton.colors = inactiveColors;
            }
			break;
		case DataManager.PlayMode.ZEN:
			score = DataManager.instance.bestZenDotCount;
			if (timedButton != null) {
				timedButton.colors = inactiveColors;
			}
			if (endlessButton != null) {
				endlessButton.colors = inactiveColors;
			}
			if (zenButton != null)
			{
                zenButton.colors = activeColors;
            }
			break;
		}

        if (highScoreText != null)
        {
            // Concatenating with string.Empty turns the int into display text.
            highScoreText.text = string.Empty + score;
        }
        if (lifetimeScoreText != null)
        {
            lifetimeScoreText.text = string.Empty + lifetimeScore;
        }
	}

	public void showLeaderBoards() {
		socialControl.showLeaderBoard (this.selectedPlayMode);
		Analytics.logLeaderBoardSelected ();
	}
	public void showAchievements() {
		socialControl.showAchievements ();
		Analytics.logAchievementsSelected ();
	}

	public void shareScore () {
		// Uses the same mode-to-score mapping as updateScore, except that any mode other than
		// TIMED and ZEN falls back to the endless best.
		int score = (this.selectedPlayMode == DataManager.PlayMode.TIMED)
            ? DataManager.instance.bestTimedDotCount
            : ((this.selectedPlayMode == DataManager.PlayMode.ZEN) ? DataManager.instance.bestZenDotCount : DataManager.instance.bestDotCount);
        Native.shareHiScore(score, selectedPlayMode);
		Analytics.logShareGame ("Score Screen");
	}


}
