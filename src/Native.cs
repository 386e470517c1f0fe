/*
 * Static helpers that reach Android through Unity's Java bridge. They share text with a SEND
 * intent, share a screenshot through a Java helper class, open the store page with a VIEW intent
 * and read the device's Android ID. Each call fetches the current activity from UnityPlayer, and
 * the using blocks release the Java class handle. Screenshots go to a folder under the persistent
 * data path, which init creates.
 */
using UnityEngine;
using System;
using System.IO;

public class Native {
	private const string ANDROID_SHARE_PREFIX_WEB = "http://play.google.com/store/apps/details?id=";
	private const string ANDROID_PACKAGE_NAME = "com.example.followthedots";

	private const string IOS_FTD_URL = "https://itunes.apple.com/us/app/follow-the-dots/idYOUR_APP_ID?mt=8";
	private const string ANDROID_FTD_URL = "https://play.google.com/store/apps/details?id=com.example.followthedots&referrer=utm_source%3Dingame";

	private const string SCREENSHOT_FILE = "screenshot.png";
	private const string SCREENSHOT_DIR = "screenshots";
	private const string FILEPROVIDER_ANDROID = "com.example.followthedots.screenshots";

	public static void init() {
		Debug.Log("Create dir: " + Application.persistentDataPath + "/" + SCREENSHOT_DIR);
		// use internal storage
		Directory.CreateDirectory(Application.persistentDataPath + "/" + SCREENSHOT_DIR);
	}

	public static void shareGame() {
		share("Get the new hit game Follow The Dots - it's addictive.\n");
	}
	
	public static void shareScreenShot(string msg) {
		string subject = "Share Score Image";
		// add the app url
		msg += ANDROID_FTD_URL;
		String screenshotDir = Application.persistentDataPath + "/" + SCREENSHOT_DIR;
		String screenShotPath = screenshotDir + "/" + SCREENSHOT_FILE;

		// make sure that the current file is overwritten.
		// work-around
		Application.CaptureScreenshot(SCREENSHOT_DIR + "/" + SCREENSHOT_FILE);
		// On Android, CaptureScreenshot resolves a relative name against persistentDataPath, so
		// this name and screenShotPath refer to the same file.
		Application.CaptureScreenshot(SCREENSHOT_DIR + "/" + SCREENSHOT_FILE);
		Debug.Log("Taken screenshot: " + screenShotPath);

		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject screenShare = new AndroidJavaObject("com.zebu.android.util.ScreenShare", new object[] { currentActivity });
			// The Java helper receives the absolute path, the subject and the message, in that
			// order.
			screenShare.Call("shareImage", new object[] { screenShotPath, subject, msg });
		}		
	}
	
	public static void share(string text) {
		string msg = text;
		Debug.Log("Android platform. Sharing via intent..");
		// add the app url
		msg += ANDROID_FTD_URL;
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
		{
			AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.SEND");
			intent.Call<AndroidJavaObject>("setType", "text/plain");
			// setType and putExtra return the Intent, so they are called with a result type that
			// is then discarded.
			intent.Call<AndroidJavaObject>("putExtra",
			                               "android.intent.extra.TEXT",
			                               msg);
			currentActivity.Call("startActivity", intent);
		}
	}
	
	public static void shareScore(int score, DataManager.PlayMode playMode) {
		// Timed mode gets its own wording, and every other mode shares the second one.
		if(playMode == DataManager.PlayMode.TIMED) {
			shareScreenShot("I just scored " + score + " in 30 secs in Follow the Dots! Can you do better?\n");
		} else {
			shareScreenShot("I just scored " + score + " in the hit game Follow the Dots. Beat my score!\n");
		}
	}
	
	public static void shareHiScore(int score, DataManager.PlayMode playMode) {
		if(playMode == DataManager.PlayMode.TIMED) {
			share("Can you beat my high score of " + score + " in 30 secs in Follow the Dots? Try it!\n");
		} else {
			share("Can you beat my high score of " + score + " in Follow the Dots? Try it!\n");
		}
	}
	
	public static void rateGame() {
		Debug.Log("Android platform. Sharing via intent..");
		string url = ANDROID_SHARE_PREFIX_WEB + ANDROID_PACKAGE_NAME;
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
		{
			AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW");
			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			// setData needs an android.net.Uri, so the string is parsed on the Java side.
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", url);
			intent.Call<AndroidJavaObject>("setData", uriObject);
			currentActivity.Call("startActivity", intent);
		}
	}
	
	public static string getDeviceIdentifier() {
		string devId = string.Empty;
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
		{
			AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// Settings.Secure.getString reads the "android_id" value and needs the activity's
			// ContentResolver.
			AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getContentResolver");
			AndroidJavaClass secureCls = new AndroidJavaClass("android.provider.Settings$Secure");
			devId = secureCls.CallStatic<string>("getString", context, "android_id");
		}
		return devId;
	}
}
