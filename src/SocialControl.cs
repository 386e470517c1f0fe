/*
 * Bridges local scores to Unity's Social API, backed here by Google Play Games. Scores and
 * achievements are reported at once when the user is signed in. Otherwise a silent sign-in is
 * tried only if PlayerPrefs records an earlier interactive login. Achievement progress lives in
 * DataManager frequency arrays that count games reaching each score bin, and each criterion is
 * reported fully complete once met. The interactive login resubmits flagged high scores, syncs
 * achievements, then reopens the requested leaderboard or achievements UI.
 */
using UnityEngine;
using System;

public class SocialControl : MonoBehaviour {

	// shared preference keys
	private const string KEY_USED_GPG = "used-gpg";
	/// <summary>
	/// Remaining automatic sign-in attempts for the static login; it reads as 2 when unset and
	/// drops by one per attempt.
	/// </summary>
	private const string KEY_SOCIAL_TRIES = "social-tries";
	/// <summary>
	/// Each flag is 1 while that mode's best score awaits a successful report. syncScore clears it,
	/// and isNewHighScore reads it for ENDLESS and TIMED only.
	/// </summary>
	private const string KEY_NEW_HIGHSCORE_ENDLESS = "##ns1";
	private const string KEY_NEW_HIGHSCORE_TIMED = "##ns2";
    private const string KEY_NEW_HIGHSCORE_ZEN = "##ns3";

	// leader boards
	private const string LEADERBOARD_ENDLESS = "LEADERBOARD_ENDLESS_ID";
	private const string LEADERBOARD_TIMED = "LEADERBOARD_TIMED_ID";
    private const string LEADERBOARD_ZEN = "LEADERBOARD_ZEN_ID";


	// achievements
	public const int MIN_ACHIEVEMENT_BIN = 500;
	// lifetime dots
	private const string ACHIEVEMENT_POLKA_DOT = "ACHIEVEMENT_POLKA_DOT_ID";
	private const string ACHIEVEMENT_STRAWBERRY_DOT = "ACHIEVEMENT_STRAWBERRY_DOT_ID";

	// endless mode
	private const string ACHIEVEMENT_DALMATIAN_DOT = "ACHIEVEMENT_DALMATIAN_DOT_ID";

	// zebra - achieved 2500 points in endless mode
	private const string ACHIEVEMENT_ZEBRA_DOT = "ACHIEVEMENT_ZEBRA_DOT_ID";

	// time attack
    // giraffe - get a score of 250 points in time attack
    private const string ACHIEVEMENT_GIRAFFE_DOT = "ACHIEVEMENT_GIRAFFE_DOT_ID";



    /// <summary>
    /// Index i matches ScoreSlab ordinal i. A score of 1200 counts toward bins 0, 1 and 2 (250, 500
    /// and 1000), because every bin at or below the score is incremented.
    /// </summary>
    private readonly int[] BINS = { 250, 500, 1000, 2500, 5000, 10000 };
	
	/// <summary>
	/// Built with the score constructor, so slab is POINTS_NONE and only score matters, compared
	/// against the lifetime dot count.
	/// </summary>
	private readonly AchievementCriteria[] ACHIEVEMENT_CRITERIA_LIFETIME = {
		new AchievementCriteria (ACHIEVEMENT_POLKA_DOT, 1000),
		new AchievementCriteria (ACHIEVEMENT_STRAWBERRY_DOT, 5000)
	};

	/// <summary>
	/// A criterion is met when the frequency at the slab's ordinal reaches count. For example,
	/// POINTS_1000 reads index 2, so count 1 means one endless game scoring at least 1000.
	/// </summary>
	private readonly AchievementCriteria[] ACHIEVEMENT_CRITERIA_ENDLESS = {
		new AchievementCriteria (ACHIEVEMENT_DALMATIAN_DOT, ScoreSlab.POINTS_1000, 1),
		new AchievementCriteria (ACHIEVEMENT_ZEBRA_DOT, ScoreSlab.POINTS_2500, 1)
	};


	private readonly AchievementCriteria[] ACHIEVEMENT_CRITERIA_TIMED = {
		new AchievementCriteria (ACHIEVEMENT_GIRAFFE_DOT, ScoreSlab.POINTS_250, 1)
	};

	/// <summary>
	/// Ordinals 0 to 5 line up with BINS. POINTS_NONE (6) has no bin, so it must stay out of the
	/// endless and timed criteria, whose checks index the frequency arrays by ordinal.
	/// </summary>
	public enum ScoreSlab {
		POINTS_250,
		POINTS_500,
		POINTS_1000,
		POINTS_2500,
		POINTS_5000,
		POINTS_10000,
		POINTS_NONE
	}

	/// <summary>
	/// Holds either a slab plus count (per-mode criteria) or a plain score threshold (lifetime
	/// criteria); the fields the chosen constructor doesn't use get 0 or POINTS_NONE.
	/// </summary>
	private struct AchievementCriteria {
		public string id;
		public ScoreSlab slab;
		public int count;
        public int score;

		public AchievementCriteria(string id, ScoreSlab slab, int count) {
			this.id = id;
			this.slab = slab;
			this.count = count;
            this.score = 0;
		}

        public AchievementCriteria(string id, int score)
        {
            this.id = id;
            this.score = score;
            this.slab = ScoreSlab.POINTS_NONE;
            this.count = 0;
        }
	}

	/// <summary>
	/// ReportProgress treats 100 as fully unlocked; every achievement here is reported at 100 or
	/// not at all.
	/// </summary>
	private const double COMPLETED = 100.0f;


	/// <summary>
	/// Optional. It receives startProgress and stopProgress broadcasts, and DontRequireReceiver
	/// lets these pass silently when no child handles them.
	/// </summary>
	public GameObject progressObject;

	private enum SocialMediumType {
		NONE,
		LEADERBOARDS,
		ACHIEVEMENTS
	}

	/// <summary>
	/// Reports at once when signed in. Otherwise a silent sign-in is retried only for players who
	/// completed an interactive login before; without that, nothing is reported and nothing here
	/// clears the mode's new-high-score flag.
	/// </summary>
	public void updateScore(int score, DataManager.PlayMode playMode) {
		if (Social.localUser.authenticated) {
			syncScore (score, playMode);
		}
		else {
			if (PlayerPrefs.GetInt (KEY_USED_GPG, 0) == 1) {
				// Authenticate is asynchronous, so any report happens after this method has
				// returned.
				Social.localUser.Authenticate (success => {
					if (success) {
						syncScore (score, playMode);
					}
					else {
						print ("login failed");
					}
				});
			}
		}
	}
	
	/// <summary>
	/// Clears the mode's pending flag only in the success callback, which leaves failed reports
	/// flagged for updateLastHighScore to resend after a later login. Modes without a case are
	/// ignored.
	/// </summary>
	public void syncScore(int score, DataManager.PlayMode playMode) {
		switch (playMode) {
		case DataManager.PlayMode.ENDLESS:
			Social.ReportScore (score, LEADERBOARD_ENDLESS, success => {
				if (success) {
					print ("Score updated to ENDLESS");
					setIsNewHighScore(playMode, false);
				}
			});
			break;
		case DataManager.PlayMode.TIMED:
			Social.ReportScore (score, LEADERBOARD_TIMED, success => {
				if (success) {
					print ("Score updated to TIMED");
					setIsNewHighScore(playMode, false);
				}
			});
			break;
        case DataManager.PlayMode.ZEN:
            Social.ReportScore(score, LEADERBOARD_ZEN, success => {
                if (success)
                {
                    print("Score updated to ZEN");
                    setIsNewHighScore(playMode, false);
                }
            });
            break;
        }
	}

	/// <summary>
	/// Bin counts are updated locally even while signed out, so progress builds up and is reported
	/// at the next sync. ZEN games are not binned. All three achievement groups are resent on every
	/// call, including ones already met.
	/// </summary>
	public void updateAchievements(int score, int lifetimeScore, DataManager.PlayMode playMode) {
		print ("updateAchievements");
		// update achievements based on bins
		if (playMode == DataManager.PlayMode.TIMED) {
			// update time attack achievements
			updateTimedModeAchivement(score);
		}
		else if (playMode == DataManager.PlayMode.ENDLESS) {
			// update endless achievements
			updateEndlessModeAchievement(score);
		}

		if (Social.localUser.authenticated) {
			syncLifetimeAchievements(lifetimeScore);
			syncEndlessModeAchievements();
			syncTimedModeAchivements();
		}
		else {
			if (PlayerPrefs.GetInt (KEY_USED_GPG, 0) == 1) {				
				Social.localUser.Authenticate (success => {
					if (success) {
						syncLifetimeAchievements(lifetimeScore);
						syncEndlessModeAchievements();
						syncTimedModeAchivements();
					}
					else {
						print ("login failed");
					}
				});
			}
		}
	}

	/// <summary>
	/// Bins are cumulative: every threshold at or below score gets one more game counted.
	/// </summary>
	private void updateEndlessModeAchievement(int score) {
		for (int i = 0; i < BINS.Length; i++) {
			if (score >= BINS[i]) {
				DataManager.instance.scoreFreqsEndless[i]++;
			}
		}
	}

	/// <summary>
	/// Same cumulative binning as the endless method, but into the timed frequency array.
	/// </summary>
	private void updateTimedModeAchivement(int score) {
		for (int i = 0; i < BINS.Length; i++) {
			if (score >= BINS[i]) {
				DataManager.instance.scoreFreqsTimed[i]++;
			}
		}
	}

	/// <summary>
	/// Compares the running lifetime total directly, so no per-game counting is involved.
	/// </summary>
	private void syncLifetimeAchievements(int lifetimeScore) {
		for (int i=0; i<ACHIEVEMENT_CRITERIA_LIFETIME.Length; i++) {
			if (lifetimeScore >= ACHIEVEMENT_CRITERIA_LIFETIME[i].score) {
				print ("Trying to update Lifetime Achievement: " + ACHIEVEMENT_CRITERIA_LIFETIME[i].id);
				Social.ReportProgress (ACHIEVEMENT_CRITERIA_LIFETIME[i].id, COMPLETED, success => {
					if (success) {
						print ("Lifetime Achievement updated");
					}
				});
			}
		}
	}

	private void syncEndlessModeAchievements() {
		for (int i=0; i<ACHIEVEMENT_CRITERIA_ENDLESS.Length; i++) {
			// Casting slab to int selects that bin's frequency entry; POINTS_2500, for example,
			// reads index 3.
			if (DataManager.instance.scoreFreqsEndless[(int)ACHIEVEMENT_CRITERIA_ENDLESS[i].slab] 
				>= 
				ACHIEVEMENT_CRITERIA_ENDLESS[i].count) {
				print ("Trying to update Endless Achievement: " + ACHIEVEMENT_CRITERIA_ENDLESS[i].id);
				Social.ReportProgress(ACHIEVEMENT_CRITERIA_ENDLESS[i].id, COMPLETED, success => {
					if (success) {
						print("Endless Achievement updated");
					}
				});
			}
		}
	}

	private void syncTimedModeAchivements() {
		for (int i=0; i<ACHIEVEMENT_CRITERIA_TIMED.Length; i++) {
			if (DataManager.instance.scoreFreqsTimed[(int)ACHIEVEMENT_CRITERIA_TIMED[i].slab] 
				>= 
				ACHIEVEMENT_CRITERIA_TIMED[i].count) {
				print ("Trying to update Timed Achievement: " + ACHIEVEMENT_CRITERIA_TIMED[i].id);
				Social.ReportProgress(ACHIEVEMENT_CRITERIA_TIMED[i].id, COMPLETED, success => {
					if (success) {
						print("Timed Achievement updated");
					}
				});
			}
		}
	}

	/// <summary>
	/// Writes 1 or 0 under the mode's flag key; NONE and any other mode are ignored.
	/// </summary>
	public void setIsNewHighScore (DataManager.PlayMode playMode, bool isNew) {
        switch(playMode)
        {
            case DataManager.PlayMode.ENDLESS:
                PlayerPrefs.SetInt(KEY_NEW_HIGHSCORE_ENDLESS, isNew ? 1 : 0);
                break;
            case DataManager.PlayMode.TIMED:
                PlayerPrefs.SetInt(KEY_NEW_HIGHSCORE_TIMED, isNew ? 1 : 0);
                break;
            case DataManager.PlayMode.ZEN:
                PlayerPrefs.SetInt(KEY_NEW_HIGHSCORE_ZEN, isNew ? 1 : 0);
                break;
        }
	}

	/// <summary>
	/// Starts the progress indicator first. When signed out, login calls this method again after
	/// success, and the signed-in branch then opens the board and stops the indicator. ENDLESS and
	/// TIMED open their own boards; every other mode gets the tabbed overview.
	/// </summary>
	public void showLeaderBoard(DataManager.PlayMode playMode) {
		if (progressObject != null) {
			progressObject.BroadcastMessage("startProgress", "ProgressLeaderboard", SendMessageOptions.DontRequireReceiver);
		}
		if (!Social.localUser.authenticated) {
			this.login(playMode, SocialMediumType.LEADERBOARDS);
		}
		else {
			switch (playMode) {
		        case DataManager.PlayMode.ENDLESS:
			        // PlayGamesPlatform is called directly here because Social.ShowLeaderboardUI
			        // takes no board id.
			        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(LEADERBOARD_ENDLESS);
			        break;
		        case DataManager.PlayMode.TIMED:
			        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(LEADERBOARD_TIMED);
			        break;
                    default:
			            // just show the main leaderboard UI with tabs for boards
			            Social.ShowLeaderboardUI();
			            break;
			    
            }
            if (progressObject != null) {
			    progressObject.BroadcastMessage("stopProgress", SendMessageOptions.DontRequireReceiver);
		    }
        }
		
	}

	/// <summary>
	/// Follows the same flow as showLeaderBoard; NONE is passed because the achievements UI has no
	/// mode.
	/// </summary>
	public void showAchievements() {
		if (progressObject != null) {
			progressObject.BroadcastMessage("startProgress", "ProgressAchievements", SendMessageOptions.DontRequireReceiver);
		}
		if (!Social.localUser.authenticated) {
			this.login(DataManager.PlayMode.NONE, SocialMediumType.ACHIEVEMENTS);
		} else {
			Social.ShowAchievementsUI();
			if (progressObject != null) {
			    progressObject.BroadcastMessage("stopProgress", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// A silent sign-in, tried only before any interactive login and while tries remain. The
	/// counter drops when the attempt starts, not on its result, so with no stored value it allows
	/// at most two attempts (2 → 1 → 0). Its callback writes no flag, so KEY_USED_GPG stays 0 even
	/// after a success here.
	/// </summary>
	public static void login() {
		if (!Social.localUser.authenticated) {
			int tries = PlayerPrefs.GetInt (KEY_SOCIAL_TRIES, 2);
			if (PlayerPrefs.GetInt (KEY_USED_GPG, 0) == 0 && tries > 0) {
				Social.localUser.Authenticate(success => {
					print ("Social login: " + success);
				});
				// tries is above 0 inside this branch, so this always yields tries-1.
				tries = (tries > 0) ? tries-1 : 0;
				PlayerPrefs.SetInt (KEY_SOCIAL_TRIES, tries);
			}
		}
	}

	/// <summary>
	/// On success it pushes scores (both bests the first time, otherwise only flagged ones), syncs
	/// every achievement group, reopens the requested UI, and only then sets KEY_USED_GPG. That
	/// order makes the check below see 0 until this first success records it.
	/// </summary>
	private void login(DataManager.PlayMode playMode, SocialMediumType showType) {

		print ("logging in..");
		Social.localUser.Authenticate(success => {
			if (success) {
				print("logged in: " + showType);

				if (PlayerPrefs.GetInt(KEY_USED_GPG,0) == 0) {
					updateScoreFirstTime();
				}
				else {
					updateLastHighScore();
				}
				syncAchievements();
				if (showType == SocialMediumType.LEADERBOARDS) {
					// The user is signed in by now, so this re-entry takes the direct UI branch
					// instead of logging in again.
					this.showLeaderBoard(playMode);
				} else if (showType == SocialMediumType.ACHIEVEMENTS) {
					this.showAchievements();
				}
				
				showType = SocialMediumType.NONE;
				PlayerPrefs.SetInt (KEY_USED_GPG, 1);

			} else {
				print ("login failed");
			}

			// Runs after both success and failure, so the indicator stops even when sign-in fails.
			if (progressObject != null) {
				progressObject.BroadcastMessage("stopProgress", SendMessageOptions.DontRequireReceiver);
			}


		});
	}

	/// <summary>
	/// Pushes the endless and timed bests through updateScore, which reports them directly because
	/// the user is signed in.
	/// </summary>
	private void updateScoreFirstTime() {
		if (Social.localUser.authenticated) {
			updateScore(DataManager.instance.bestDotCount, DataManager.PlayMode.ENDLESS);
			updateScore(DataManager.instance.bestTimedDotCount, DataManager.PlayMode.TIMED);
		}
	}

	private void syncAchievements() {
		syncLifetimeAchievements(DataManager.instance.lifetimeDotCount);
		syncEndlessModeAchievements ();
		syncTimedModeAchivements ();
	}

	/// <summary>
	/// Resubmits only the modes whose flag shows a best score that was never reported.
	/// </summary>
	private void updateLastHighScore() {
		if (Social.localUser.authenticated) {

			if (isNewHighScore(DataManager.PlayMode.ENDLESS)) {
				updateScore(DataManager.instance.bestDotCount, DataManager.PlayMode.ENDLESS);
			}

			if (isNewHighScore(DataManager.PlayMode.TIMED)) {
				updateScore(DataManager.instance.bestTimedDotCount, DataManager.PlayMode.TIMED);
			}
		}
	}

	private void toast(String text) {
	}

	/// <summary>
	/// ZEN and any other mode always read as false.
	/// </summary>
	private bool isNewHighScore(DataManager.PlayMode playMode) {
		switch (playMode) {
		case DataManager.PlayMode.ENDLESS:
                return (PlayerPrefs.GetInt(KEY_NEW_HIGHSCORE_ENDLESS, 0) == 1 ? true : false);
		case DataManager.PlayMode.TIMED:
                return (PlayerPrefs.GetInt(KEY_NEW_HIGHSCORE_TIMED, 0) == 1 ? true : false);
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Uses the achievement id itself as the PlayerPrefs key; isAchievementUnlocked reads that key
	/// with a default of 0.
	/// </summary>
	private void unlockAchievement(String id) {
		PlayerPrefs.SetInt(id, 1);
	}
	
	private bool isAchievementUnlocked(String id) {
		return (PlayerPrefs.GetInt(id, 0) ==1 ? true : false);
	}
}
