/*
 * Moves the player's piece to the touch point each frame and, while a finger is down, turns its 2D
 * trigger contacts with dots and crosses into scoring or game over. Dots must be visited in index
 * order: captureDot compares each dot's index with curIndex and requires each group to reach its
 * expected count before the index moves on. Skipping ahead, leaving a group early, hitting a cross
 * or running out of timed play all end the round in gameOver. gameOver marks the missed range in
 * DotMaker, stores scores through DataManager, reports to SocialControl and Analytics, and opens
 * the game-over panel two seconds later. Lifting the finger shows a pause bar and stops the music,
 * and touching again hides the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class GobblerControl : MonoBehaviour {
	private const string TAG_DOT = "Dot";
	private const string TAG_CROSS = "Cross";
	private const string MISSED_DOTS = "Missed a Dot!";
	private const string TIME_UP = "Time up!";
	private const string NEW_HIGH_SCORE = "New High Score!";

	private const string ANDROID_SHARE_PREFIX_WEB = "http://play.google.com/store/apps/details?id=";
	private const string ANDROID_PACKAGE_NAME = "com.example.followthedots";

	public float followSpeed = 10;

	public int adThreshDots = 100;
	
	public string sceneTitle="scene_title";
	
	public AudioSource gobbleAudio;
	
	public AudioSource hitAudio;
	
	public AudioSource bonusAudio;

	public AudioSource checkpointAudio;
	
	public Text scoreText;
	
	public Text finalScoreText;

	public Text bestScoreText;
	
	public Text levelUpText;
	
	public Text levelUpLabel;
	
	public Text newBestText;
	
	public Text timeText;
	
	public Text gameOverText;
	
	public Image timedImage;
	
	public Image endlessImage;
	
	public Image zenImage;
	
	public TextMesh nextLevelText;

	public float playTime = 120; // 120 secs

	public GameObject gameOverPanel;
	
	public GameObject pauseBar;

	public GameObject promoBar;

	public Toggle muteToggle;
	
	public Toggle musicToggle;

	public Animator buttonSlideInAnim;
		
	public FeedbackControl feedbackControl;
	
	public bool screenshotMode;

	public bool showFeedbackBar;

	private int curIndex = 0;

	private bool isGameOver = false;

	/// <summary>
	/// How many dots the current group must have visited before a dot with a higher index is
	/// accepted. It starts at 1 and is replaced by the group count of each dot that advances
	/// curIndex.
	/// </summary>
	private int expectedGroupCount = 1; // each dot needs to be crossed

	/// <summary>
	/// Dots visited since curIndex last advanced. It is reset to 0 on an advance and then
	/// incremented for the advancing dot, so each group starts at 1, and so does the first group.
	/// </summary>
	private int curGroupCount = 1;

	private int dotCount = 0;

	private DotMaker dm;

	private GameObject lastSegment;

	private float gobbleAudioTs;

	/// <summary>
	/// Range given to DotMaker.setMissed when the round ends, refreshed on every unvisited dot
	/// touched. With curIndex 3 and a dot of index 6, missedLower is 4 and missedUpper is 5.
	/// </summary>
	private int missedUpper = 0;
	
	private int missedLower = 0;
	
	private bool isBest = false;
	
	private bool isPaused;
	
	/// <summary>
	/// This flag and showPauseBar make hidePausePane act once per change of touch state, not on
	/// every frame.
	/// </summary>
	private bool hidePauseBar = true;
	
	private bool showPauseBar = false;
	
	/// <summary>
	/// One-shot flag, so sweepColors is sent to the camera only on the first frame dotCount passes
	/// 100.
	/// </summary>
	private bool triggerSweep = true;
	
	private int lastHighScore;
	
	private SocialControl socialControl;

	/// <summary>
	/// Skips restarting the music on the first hide, because Start has already started it.
	/// </summary>
	private bool isFirstTime = true;

	private int leaveTouchCount = 0;
	
	private int branchOpenCount = 0;

	void Awake() {
	}

	// Use this for initialization
	void Start () {
		dm = GetComponent<DotMaker>();
		socialControl = GetComponent<SocialControl>();
		// Clears the shared score so a previous round's count does not show before the first
		// capture.
		DataManager.instance.dotCount = 0;
		if(DataManager.instance.playMode == DataManager.PlayMode.ENDLESS) {
			if(endlessImage != null) {
				endlessImage.enabled = true;
			}
			if(timedImage != null) {
				timedImage.enabled = false;
			}
			// Read before play, so the game-over panel shows the best from before this round even
			// after updateData raises it.
			lastHighScore = DataManager.instance.bestDotCount;
			updateNextLevelText();
		} else if(DataManager.instance.playMode == DataManager.PlayMode.TIMED) {
			if(endlessImage != null) {
				endlessImage.enabled = false;
			}
			if(timedImage != null) {
				timedImage.enabled = true;
			}
			lastHighScore = DataManager.instance.bestTimedDotCount;
		} else if(DataManager.instance.playMode == DataManager.PlayMode.ZEN) {
			if(zenImage != null) {
				zenImage.enabled = true;
			}
			lastHighScore = DataManager.instance.bestZenDotCount;
		}
		// Strictly greater: with the default threshold of 100, a lifetime count of exactly 100
		// leaves ads off.
		AdsManager.instance.enableAds = DataManager.instance.lifetimeDotCount > adThreshDots;
		if(muteToggle != null) {
			muteToggle.isOn = MusicPlayer.instance.isAudioMuted();
		}
		if(musicToggle != null) {
			musicToggle.isOn = MusicPlayer.instance.isMusicMuted();
		}
		MusicPlayer.instance.startMusic();
		Analytics.logExperience(DataManager.instance.lifetimeDotCount, lastHighScore, DataManager.instance.playMode);
	}
	
	private void updateNextLevelText() {
		if(nextLevelText != null) {
			int n = dm.nextLevel();
			// A negative level number means no further checkpoint exists.
			if(n >= 0) {
				int val = dm.highScoreForLevel(n);
				nextLevelText.text = val + "+ Dots to Next Checkpoint";
			} else {
				nextLevelText.text = "New levels\ncoming soon!";
			}
		}
	}

	// Update is called once per frame
	void Update () {
		bool captureTap = false;
		if(Input.touchCount > 0) {
			// A touch over a UI widget neither moves the piece nor changes the pause bar.
			if(EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
				// ignore the event if it's occurring on the UI widgets
				captureTap = true;
			}
		}
		// back key for Android
		if(Input.GetKeyDown(KeyCode.Escape)) {
			goBack();
		} else if(Input.GetButton("Fire1") && !isGameOver && !captureTap) {
			// set the follow point to where the touch moved
			Vector3 target = Camera.main.
				ScreenToWorldPoint(Input.GetTouch(0).position);
			// Drops the depth the camera conversion produces, keeping the piece on z = 0.
			target.z = 0;
			transform.position = target;
			GetComponent<Renderer>().enabled = true;
			// check play mode for timed. Update the timer here
			if(DataManager.instance.playMode == DataManager.PlayMode.TIMED) {
				// The clock only runs while the finger is down, so lifting it pauses timed play.
				// Game over fires on the first touching frame after the time reaches zero.
				if(playTime > 0) {
					playTime -= Time.deltaTime;
				} else {
					gameOver(TIME_UP);
				}
			}
		} else {
			GetComponent<Renderer>().enabled = false;
		}
		if(!captureTap) {
			// The bar hides while touching, after game over or in screenshot mode, and shows
			// otherwise. This is skipped for UI taps so pause-bar buttons stay usable.
			hidePausePane(Input.GetButton("Fire1") || isGameOver || screenshotMode);
		}

		// update timer
		if(DataManager.instance.playMode == DataManager.PlayMode.TIMED && timeText != null) {
			// The cast applies before the division: 125.7 becomes 125, which shows as "2:05".
			int mins = (int)playTime / 60;
			int secs = (int)playTime % 60;
			timeText.text = string.Format("{0}:{1:D2}", mins, secs);
		}
		
		if(triggerSweep) {
			if(dotCount > 100) {
				triggerSweep = false;
				Camera.main.SendMessage("sweepColors", true);
			}
		}
		
		if(showFeedbackBar) {
			showFeedbackBar = false;
			feedbackControl.show();
		}
	}

	private void OnTriggerEnter2D(Collider2D other) {
		switch(other.tag) {
		case TAG_DOT:
			// Both cases need the finger down and the round still running, so contacts while the
			// finger is lifted are ignored.
			if(Input.GetButton("Fire1") && !isGameOver)
				captureDot(other.gameObject);
			break;
		case TAG_CROSS:
			if(Input.GetButton("Fire1") && !isGameOver)
				hit (other.gameObject);
			break;
		}
	}

	public void goBack() {
		if(sceneTitle != null) {
			SceneManager.LoadSceneAsync(sceneTitle);
		}
	}

	// received when a cross is hit
	private void hit(GameObject g) {
		CrossControl cc = g.GetComponent<CrossControl>();
		cc.hit();
		gameOver("HIT CROSS!");
	}
	
	// received when a dot is captured
	private void captureDot(GameObject g) {
		// find the script attached to the index measure
		DotControl dot = g.GetComponent<DotControl>();
		// Dots that were already visited are ignored, so sliding back over them neither scores nor
		// ends the game.
		if(!dot.isVisited) {
			missedUpper = dot.getIndex() -1;
			missedLower = curIndex + 1;
			// Only indices up to curIndex + 1 are accepted. With curIndex 3, a dot of index 4 is
			// taken and index 5 ends the round.
			if(dot.getIndex() <= curIndex+ 1) {
				int nextIndex = dot.visit();
				// visit returning a higher index means the piece leaves the current group. With
				// expectedGroupCount 2 and only one dot visited, this ends the round.
				if(nextIndex > curIndex) {
					if(curGroupCount < expectedGroupCount) {
						gameOver(MISSED_DOTS);
					} else {
						curIndex = nextIndex;
						curGroupCount = 0;
						expectedGroupCount = dot.groupCount;
					}
				} else {
					lastSegment = dot.transform.parent.gameObject;
				}
				checkBranch(g, dot);
				// A true result from addDots means a checkpoint was reached.
				if(dm.addDots(1, false)) {
					playCheckpointAudio();
				}
				playGobbleAudio();
				curGroupCount ++;
				dotCount ++;
				// Runs after any branch bonus has been added, so the shown score includes it.
				updateScore();
			} else {
				gameOver(MISSED_DOTS);
			}
		}
	}
	
	private void setMissed() {
		dm.setMissed(missedUpper, missedLower);
	}
	
	private void checkBranch(GameObject g, DotControl dc) {
		// Branch dots are recognised by name, and only those that still have children pay the
		// bonus. The bonus goes to both dotCount and DotMaker, and the children get visitDelayed.
		if(g.name.Equals(DotMaker.BRANCH_LEFT) || g.name.Equals(DotMaker.BRANCH_RIGHT)) {
			if(g.transform.childCount > 0) {
				g.BroadcastMessage("visitDelayed");
				dotCount += dc.branchScore;
				if(dm.addDots(dc.branchScore, true)) {
					playCheckpointAudio();
				}
				if(bonusAudio != null) {
					bonusAudio.Play();
				}
				branchOpenCount ++;
			}
		}
	}

	/**
	 * not being used, but let's keep it
	 * */ 
	private void speedUp() {
		if(transform.parent.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude < 2) {
			transform.parent.gameObject.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 20);
		} else {
			transform.parent.gameObject.GetComponent<Rigidbody2D>().AddForce(Vector2.up * 1);
		}
		// cap the speed of the gobbler so it doesn't go too fast
		// otherwise it can pass through the trigger collider of dots
		if(transform.parent.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude > 4) {
			transform.parent.gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.up * 4;
		}
	}
	
	private void gameOver(string text) {
		// Must run first: it uses the range recorded by the last unvisited dot touched.
		setMissed();
		
		// Set early, so Update and OnTriggerEnter2D stop moving and scoring on later frames.
		isGameOver = true;
		playHitAudio();
		MusicPlayer.instance.stopMusic();
		//stop gobbling Capsule
		GetComponent<Rigidbody2D>().isKinematic = true;
		// freeze screen
		Camera.main.SendMessage("gameOver");
		// Runs before the social calls, which read the already increased lifetime count, and
		// before showGameOverPane reads isBest.
		updateData();
		
		/**
		 * update the leader board for score and achievements
		 * */
		socialControl.updateScore(dotCount, DataManager.instance.playMode);
		socialControl.updateAchievements(
			dotCount
			, DataManager.instance.lifetimeDotCount
			, DataManager.instance.playMode);

		Analytics.logGameOver(text, DataManager.instance.playMode, dotCount);
		Analytics.logGameStats("Time Taken", DataManager.instance.playMode, (int)Time.timeSinceLevelLoad);
		Analytics.logGameStats("Finger Leave", DataManager.instance.playMode, leaveTouchCount);
		Analytics.logGameStats("Checkpoints Crossed", DataManager.instance.playMode, dm.getCurLevel());
		int branchOpenPercent = 0;
		if(dm.getBranchCount() > 0) {
			// Integer percentage: 3 of 8 branches opened gives 37.
			branchOpenPercent = 100 * branchOpenCount / dm.getBranchCount();
		}
		Analytics.logGameStats("Branch Opens", DataManager.instance.playMode, branchOpenPercent);

		if(feedbackControl.shouldShowRating(dotCount, isBest)) {
			feedbackControl.showDelayed(3.0f);
			Analytics.logReviewRequestShown();
		}

		// The reason text is set now and may later be replaced by NEW_HIGH_SCORE when the panel
		// opens.
		Invoke("showGameOverPane", 2);
		
		if(gameOverText != null) {
			gameOverText.text = text;
		}
	}
	
	private void updateData() {
		// The lifetime total grows in every mode, while the last and best counts are kept per
		// mode.
		DataManager.instance.lifetimeDotCount += dotCount;
		if(DataManager.instance.playMode == DataManager.PlayMode.ENDLESS) {
			DataManager.instance.lastDotCount = dotCount;
			// Only a strictly higher score counts as a new best, so a tie leaves isBest false.
			if(DataManager.instance.bestDotCount < dotCount) {
				DataManager.instance.bestDotCount = dotCount;
				isBest = true;
				socialControl.setIsNewHighScore(DataManager.PlayMode.ENDLESS, true);
			}
		} else if(DataManager.instance.playMode == DataManager.PlayMode.TIMED) {
			DataManager.instance.lastTimedDotCount = dotCount;
			if(DataManager.instance.bestTimedDotCount < dotCount) {
				DataManager.instance.bestTimedDotCount = dotCount;
				isBest = true;
				socialControl.setIsNewHighScore(DataManager.PlayMode.TIMED, true);
			}
		} else if(DataManager.instance.playMode == DataManager.PlayMode.ZEN) {
			DataManager.instance.lastZenDotCount = dotCount;
			if(DataManager.instance.bestZenDotCount < dotCount) {
				DataManager.instance.bestZenDotCount = dotCount;
				isBest = true;
				socialControl.setIsNewHighScore(DataManager.PlayMode.ZEN, true);
			}
		}
		DataManager.instance.save();
	}

	private void showGameOverPane() {
		if(gameOverPanel != null) {
			gameOverPanel.SetActive(true);
			
			if(gameOverText != null && isBest) {
				gameOverText.text = NEW_HIGH_SCORE;
			}
			
			if(finalScoreText != null) {
				finalScoreText.text = "" + dotCount;
			}
			
			if(bestScoreText != null) {
				// Shows the best from Start, which is why the label reads "Previous High Score"
				// after a new best.
				bestScoreText.text = "" + lastHighScore;
			}

			if(levelUpText != null && levelUpLabel != null) {
				int curLevel = dm.getCurLevel();
				int maxLevel = dm.getMaxLevels();
				levelUpText.text = curLevel + "/" + maxLevel;
				levelUpLabel.text = "Checkpoints Crossed";
			}
			
			if(newBestText != null) {
				if(!isBest) {
					newBestText.text = "High Score";
				} else {
					newBestText.text = "Previous High Score";
				}
			}

			Analytics.logScreen("Game Over Screen");
		}

		// Requested whether or not the panel exists.
		AdsManager.instance.showInterstitialAd();
	}
	
	public void restartGame() {
		// Reloading the active scene gives every field its starting value again.
		SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
	}
	
	private void updateScore() {
		DataManager.instance.dotCount = dotCount;
		if(scoreText != null) {
			scoreText.text = "" + dotCount;
		}
	}

	private void playCheckpointAudio() {
		if(checkpointAudio != null) {
			checkpointAudio.Play();
		}
	}

	private void playGobbleAudio() {
		if(gobbleAudio != null) {
			// Plays only for the first capture or after a gap of more than 20 ms. The timestamp
			// moves on every call, so captures at 1.000, 1.015 and 1.030 play only the first.
			if(gobbleAudioTs < 0.000001f || Time.time - gobbleAudioTs > 0.020f) {
				gobbleAudio.Play();
			}
			gobbleAudioTs = Time.time;
		}
	}
	
	private void playHitAudio() {
		if(hitAudio != null) {
			hitAudio.Play();
		}
	}

	private void hidePausePane(bool hide) {

		if(hide) {
			if(hidePauseBar) {
				if(pauseBar != null) {
					pauseBar.SetActive(false);
					// promoBar is used without a null check, so it must be assigned whenever
					// pauseBar is.
					promoBar.SetActive(false);
					if(buttonSlideInAnim != null) {
						buttonSlideInAnim.SetBool("slideIn", false);
					}
					
					if(musicToggle != null) {
						if(!isFirstTime)
							MusicPlayer.instance.startMusic();
					}
					isFirstTime = false;
				}
				hidePauseBar = false;
				showPauseBar = true;
			}
		} else {
			if(showPauseBar) {
				if(pauseBar != null) {
					Image im = pauseBar.GetComponent<Image>();
					// Tints the bar 60% of the way from the camera background toward black.
					im.color = Color.Lerp(Camera.main.backgroundColor, Color.black, 0.6f);
					pauseBar.SetActive(true);
					promoBar.SetActive(true);
					// Each time the bar is shown counts as one finger lift for the game-over
					// statistics.
					leaveTouchCount ++;
					if(buttonSlideInAnim != null) {
						buttonSlideInAnim.SetBool("slideIn", true);
					}

					if(musicToggle != null) {
						MusicPlayer.instance.stopMusic();
					}
				}
				hidePauseBar = true;
				showPauseBar = false;
			}
		}
	}
	
	public void muteMusic(bool mute) {
		// The true argument keeps the choice in PlayerPrefs.
		MusicPlayer.instance.muteMusic(mute, true);
	}

	public void muteSounds(bool mute) {
		MusicPlayer.instance.muteSounds(mute);
	}

	public void shareGame() {
		Native.shareScore(dotCount, DataManager.instance.playMode);
		Analytics.logShareScore(dotCount, "Play Screen");
	}
	
	public void rateGame() {
		FeedbackControl.setUserHasRated();
		Native.rateGame();
		Analytics.logRateGame("Play Screen");
	}

	public void showLeaderBoards() {
		socialControl.showLeaderBoard(DataManager.instance.playMode);
		Analytics.logLeaderBoardSelected();
	}

	public void showAchievements() {
		socialControl.showAchievements();
		Analytics.logAchievementsSelected();
	}
}
