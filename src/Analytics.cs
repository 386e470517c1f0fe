/*
 * Static helpers that send analytics hits through GoogleAnalytics.Client. Events are grouped under
 * categories such as Social, Feedback, CrossPromotion, GamePlay, Ads and Content, each with an
 * action, a label and an integer value. Callers need no instance. Ad events come from AdsManager's
 * interstitial handlers with its ad id, while purchases go out as transaction hits rather than
 * events.
 */
using UnityEngine;

public class Analytics : MonoBehaviour {

	public int experienceNovice = 1000;
	public int experiencePro = 10000;
	public int experienceExpert = 20000;

	public static void logScreen(string title){
		GoogleAnalytics.Client.SendScreenHit(title);
	}

	public static void logShareGame(string screen) {
		// A value of 1 marks a one-off action; logShareScore passes the score in that slot
		// instead.
		GoogleAnalytics.Client.SendEventHit("Social", "ShareGame", screen, 1, false);
	}

	public static void logShareScore(int score, string screen) {
		GoogleAnalytics.Client.SendEventHit("Social", "ShareScore", screen, score, false);
	}

	public static void logRateGame(string screen) {
		GoogleAnalytics.Client.SendEventHit("Social", "RateGame", screen, 1, false);
	}

	public static void logLeaderBoardSelected() {
		GoogleAnalytics.Client.SendEventHit("Social", "LeaderBoard", "Enter", 1, false);
	}

	public static void logAchievementsSelected() {
		GoogleAnalytics.Client.SendEventHit("Social", "Achievements", "Enter", 1, false);
	}

	public static void logReviewRequestShown() {
		GoogleAnalytics.Client.SendEventHit("Feedback", "Review Request", "Shown", 1, false);
	}

	public static void logRatingSet(int rating, bool good) {
		// The bool picks the label Good or Bad, and the rating goes in as the value.
		GoogleAnalytics.Client.SendEventHit("Feedback", "Rating Set", ((good)? "Good" : "Bad"), rating, false);
	}

	public static void logCrossPromotion(string promoType, string action, string item) {
		// The action joins type and action with a hyphen, for example a type Banner and action
		// Click give Banner-Click.
		GoogleAnalytics.Client.SendEventHit("CrossPromotion", promoType + "-" + action, item, 1, false);
	}

	public static void logFeedbackSet(string msg) {
		GoogleAnalytics.Client.SendEventHit("Feedback", "Feedback Set", msg, 1, false);
	}

    public static void logPlayMode(DataManager.PlayMode playMode) {
		// Concatenating with string.Empty turns the enum into its member name for the label.
		GoogleAnalytics.Client.SendEventHit("GamePlay", "ChooseMode", string.Empty+playMode, 1, false);
    }

	public static void logGameOver(string reason, DataManager.PlayMode playMode, int score) {
		GoogleAnalytics.Client.SendEventHit("GamePlay", "GameOver - " + reason, string.Empty+playMode, score, false);
	}

	public static void logGameStats(string stats, DataManager.PlayMode playMode, int value) {
		// Unlike logGameOver, the play mode goes into the action and the stat name into the label.
		GoogleAnalytics.Client.SendEventHit("GamePlay", "GameStats - " + playMode, stats, value, false);
	}

    public static void logExperience(int lifetimeScore, int highscore, DataManager.PlayMode playmode) {
		// Each call sends two hits: the lifetime score under the label DotCount, and the high
		// score under a label that includes the play mode.
		GoogleAnalytics.Client.SendEventHit("GamePlay", "Experience", "DotCount", lifetimeScore, false);
		GoogleAnalytics.Client.SendEventHit("GamePlay", "Experience", "HighScore - " + playmode, highscore, false);
    }
		
	public static void logAdShown(string id) {
		GoogleAnalytics.Client.SendEventHit("Ads", "AdShown", id, 1, false);
	}

	public static void logAdClosed(string id) {
		GoogleAnalytics.Client.SendEventHit("Ads", "AdClosed", id, 1, false);
	}

	public static void logAdClicked(string id) {
		GoogleAnalytics.Client.SendEventHit("Ads", "AdClicked", id, 1, false);
	}

	public static void logPurchase(string id, string store, float price, string currencyCode) {
		GoogleAnalytics.Client.SendTransactionHit(id, store, currencyCode, price, 0, 0);
	}
	
	public static void logRemoveAdsPurchased() {
		// The value is the player's lifetime dot count from DataManager at the moment of the call.
		GoogleAnalytics.Client.SendEventHit("Content", "RemoveAds", "RemoveAds", DataManager.instance.lifetimeDotCount, false);
	}
	
}
