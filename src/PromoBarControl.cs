/*
 * Banner buttons for cross-promotion. Each public launch method prints its target URL and opens
 * one of the stored store-page URL fields with Application.OpenURL. It then logs a "Banner"
 * "Selected" analytics event naming the promoted app.
 */
using UnityEngine;

public class PromoBarControl : MonoBehaviour {

    public string IOS_GS_URL;	// goon school - ios
    public string ANDROID_GS_URL;	// goon school - android
    public string IOS_UM_URL;	// unmind - ios
    public string ANDROID_UM_URL;	// unmind - android
	public string IOS_WM_URL = "https://itunes.apple.com/us/app/word-mint/id000000000?ls=1&mt=8";
	public string ANDROID_WM_URL = "https://play.google.com/store/apps/details?id=com.example.wordmint&referrer=utm_source%3Dingame";
	
    // Use this for initialization
    void Start () {
	
	}

	/// <summary>
	/// Opens ANDROID_WM_URL, the only URL field with a default value in code; the other fields are
	/// filled in the Inspector.
	/// </summary>
	public void launchFTDPage() {
		print("Open URL: "+ANDROID_WM_URL);
		Application.OpenURL(ANDROID_WM_URL);
		Analytics.logCrossPromotion("Banner", "Selected", "Wordmint");
	}
	
	public void launchGSPage() {
		print("Open URL: "+ANDROID_GS_URL);
		Application.OpenURL(ANDROID_GS_URL);
		Analytics.logCrossPromotion("Banner", "Selected", "Goon School");
	}
	
	public void launchUMPage() {
		print("Open URL: "+ANDROID_UM_URL);
		Application.OpenURL(ANDROID_UM_URL);
		Analytics.logCrossPromotion("Banner", "Selected", "Unmind");
	}
}
