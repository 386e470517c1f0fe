/*
 * Tests the features around play: leaderboard and achievement reports, the score tabs with share
 * and rate, the rating bar, music and mute, launch counting, and dialogs. Each test starts the
 * host with launch or play, drives it with type commands, then checks scene objects by name,
 * DataManager fields, PlayerPrefs and printed text.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AroundTheGameTests : GameTest {
	/// <summary>
	/// This reads activeInHierarchy, so an object counts as hidden when any parent is inactive, and
	/// find throws if no object has the name.
	/// </summary>
	static bool shown(string name) { return find<Transform>(name).gameObject.activeInHierarchy; }

	[Fact]
	public void APendingBestIsSentOnTheNextLoginFromTheLeaderboardsButton() {
		// This is set before launch, but the user is still not signed in afterwards, so the best
		// of 42 given next can only be pending.
		PlayerPrefs.SetInt("used-gpg", 1);
		launch();
		Assert.False(Social.localUser.authenticated);
		DataManager.instance.bestDotCount = 42;
		find<SocialControl>("ScorePanel").setIsNewHighScore(DataManager.PlayMode.ENDLESS, true);

		// One tap signs in, reports 42 to the endless board, reads 42 back, sets the pending pref
		// to 0 and turns off the progress image on the button.
		type("tap Leaderboards");
		Assert.Contains("Social: score 42 reported to LEADERBOARD_ENDLESS_ID", printed);
		Assert.Contains("Social: leaderboard LEADERBOARD_ENDLESS_ID: best 42", printed);
		Assert.Equal(0, PlayerPrefs.GetInt("##ns1"));
		Assert.False(find<Image>("ProgressLeaderboard").enabled);
	}

	[Fact]
	public void AScoreCountsInEveryBinItReachesAndMetCriteriaAreReported() {
		launch();
		// This fills the first three frequency bins and none of the next three, so a score counts
		// in every bin it reaches, not just the highest.
		find<SocialControl>("ScorePanel").updateAchievements(1200, 6000, DataManager.PlayMode.ENDLESS);
		Assert.Equal(new[] { 1, 1, 1, 0, 0, 0 }, DataManager.instance.scoreFreqsEndless.Take(6));
		// Each of the three met criteria is reported at 100%, and the two unmet ones are not
		// printed at all.
		foreach (string met in new[] { "POLKA", "STRAWBERRY", "DALMATIAN" }) Assert.Contains("achievement ACHIEVEMENT_" + met + "_DOT_ID at 100%", printed);
		Assert.DoesNotContain("ZEBRA", printed);
		Assert.DoesNotContain("GIRAFFE", printed);
	}

	[Fact]
	public void TheScoreTabsShowEachModeAndShareAndRateGoToThePhone() {
		launch();
		DataManager.instance.bestTimedDotCount = 33;
		// The timed tab shows the timed best of 33, turns itself white and grays the endless tab.
		type("tap TabTimed");
		Assert.Equal("33", find<Text>("HighScore").text);
		Assert.Equal(Color.white, find<Button>("TabTimed").colors.normalColor);
		Assert.Equal(Color.gray, find<Button>("TabEndless").colors.normalColor);
		// Share prints a message with 33 and the 30-second length, and Rate prints a view intent
		// and stores rated as 1.
		type("tap Share", "tap Rate");
		Assert.Contains("\"Can you beat my high score of 33 in 30 secs", printed);
		Assert.Contains("new android.content.Intent(\"android.intent.action.VIEW\")", printed);
		Assert.Equal(1, PlayerPrefs.GetInt("rated"));

		// After a touch and release, PauseShare writes a screenshot under the saves folder and
		// passes that path to the share call.
		type("tap Endless", "wait 0.1", "touch 20 20", "release", "tap PauseShare");
		string shot = saves + "/screenshots/screenshot.png";
		Assert.True(File.Exists(shot));
		Assert.Contains("ScreenShare.shareImage(\"" + shot + "\"", printed);
	}

	[Fact]
	public void TheRatingBarAsksOnEveryThirdLaunchAfterAGoodGameAndOnlyOnce() {
		// Launch counts one more, so 2 becomes the third launch. A score of 50 is too low and 51
		// is enough.
		PlayerPrefs.SetInt("launches", 2);
		play("Endless");
		FeedbackControl bar = find<FeedbackControl>("FeedbackBar");
		Assert.False(bar.shouldShowRating(50, false));
		Assert.True(bar.shouldShowRating(51, false));
		// Each step sets one blocker, checks that it stops the bar and then clears it: the session
		// flag, the na pref and having rated.
		DataManager.instance.ratingBarShown = true;
		Assert.False(bar.shouldShowRating(51, false));
		DataManager.instance.ratingBarShown = false;
		PlayerPrefs.SetInt("na", 1);
		Assert.False(bar.shouldShowRating(51, false));
		PlayerPrefs.SetInt("na", 0);
		FeedbackControl.setUserHasRated();
		Assert.False(bar.shouldShowRating(51, false));
		// With rated cleared, the next play is the fourth launch, not a multiple of three, so the
		// bar still stays away.
		PlayerPrefs.SetInt("rated", 0);
		play("Endless");
		Assert.False(find<FeedbackControl>("FeedbackBar").shouldShowRating(51, false));
	}

	[Fact]
	public void TheRatingBarsOptionsHoldAndTheBarHides() {
		play("Endless");
		FeedbackControl bar = find<FeedbackControl>("FeedbackBar");
		bar.show();
		type("wait 0.5", "tap Star5");
		// Picking the third option after five stars stores na as 1 without marking rated, and the
		// bar is gone 1.5 seconds later.
		Assert.Equal("Never ask again", find<Text>("OptionLabel3").text);
		type("tap Option3", "wait 1.5");
		Assert.Equal(1, PlayerPrefs.GetInt("na"));
		Assert.Equal(0, PlayerPrefs.GetInt("rated"));
		Assert.False(shown("FeedbackBar"));

		bar.show();
		// Two stars gives options starting with Too hard, and choosing it marks rated but, unlike
		// the Rate button, prints no view intent.
		type("wait 0.5", "tap Star2", "tap Option1");
		Assert.Equal("Too hard", find<Text>("OptionLabel1").text);
		Assert.Equal(1, PlayerPrefs.GetInt("rated"));
		Assert.DoesNotContain("android.intent.action.VIEW", printed);
	}

	[Fact]
	public void MusicFollowsThePlayAndMutingHoldsOnTheNextStart() {
		play("Endless");
		AudioSource music = find<AudioSource>("BackgroundMusic");
		Assert.True(music.isPlaying);
		// In endless, a touch and release stops the background music.
		type("touch 20 20", "release");
		Assert.False(music.isPlaying);
		type("tap Mute", "tap Music");

		// Mute and music toggles stay on across a fresh start, with the listener at volume 0 and
		// the background source muted.
		play("Endless");
		Assert.Equal(0f, AudioListener.volume);
		Assert.True(find<AudioSource>("BackgroundMusic").mute);
		Assert.True(find<Toggle>("Mute").isOn);
		Assert.True(find<Toggle>("Music").isOn);

		MusicPlayer.instance.playGameOverMusic();
		type("wait 0.5");
		Assert.False(find<AudioSource>("BackgroundMusic").isPlaying);
	}

	[Fact]
	public void ComingBackAfterThirtySecondsCountsALaunch() {
		launch();
		// The first launch counts one. Being away for 10 seconds adds nothing, and being away for
		// 30 seconds adds a launch.
		type("pause", "wait 10", "resume");
		Assert.Equal(1, DataManager.getLaunchCount());
		type("pause", "wait 30", "resume");
		Assert.Equal(2, DataManager.getLaunchCount());
	}

	[Fact]
	public void DialogsRunTheChosenCallbackAndTheBackgroundStaysWhileAnyIsOpen() {
		launch();
		bool yes = false, no = false;
		// Two dialogs are open at once, so the shared DialogScreen backdrop must outlive the first
		// one closing.
		DialogManager.instance.dialogDecide("Quit?", () => yes = true, () => no = true).show();
		DialogManager.instance.showProgress("Loading");
		type("wait 0.5");
		Assert.Equal("Quit?", find<Text>("Dialog2Message").text);
		Assert.Equal("YES", find<Text>("Dialog2LeftText").text);
		Assert.Equal(1f, find<CanvasGroup>("Dialog2").alpha);
		Assert.True(shown("DialogScreen"));

		// The left button, YES, runs only its own callback, and the open progress dialog keeps the
		// backdrop.
		type("tap Dialog2Left", "wait 0.5");
		Assert.True(yes);
		Assert.False(no);
		Assert.False(shown("Dialog2"));
		Assert.True(shown("DialogScreen"));

		// A dialog that leaves the background alone does not take it away when it goes.
		DialogManager.instance.dialogConfirm("Saved", "OK").hideBackgroundScreen(true).show();
		type("wait 0.5", "tap Dialog1Center", "wait 0.5");
		Assert.False(shown("Dialog1"));
		Assert.True(shown("DialogScreen"));

		// Hiding the progress, the last open dialog, removes the backdrop too.
		DialogManager.instance.hideProgress();
		type("wait 0.5");
		Assert.False(shown("DialogScreen"));
	}
}
