/*
 * Holds the ad interval and the cross-promotion tag. Both start from values cached in PlayerPrefs
 * and are then refreshed from a downloaded XML config. A successful parse that has an
 * Advertisement section stores the accepted values and raises onPrepared, while a failed download
 * only logs. A tag change sets a flag that the first matching shouldShowCrossPromo call consumes.
 */
using UnityEngine;
using System.Collections;

public class CloudDataProvider : MonoBehaviour {

	private const string KEY_ADINTERVAL = "#adi";
	private const string KEY_CROSSPROMO_TAG = "kcpt";
	private const string KEY_CROSSPROMO_CHANGED = "kcpc";
	private const int MAX_AD_INTERVAL = 180;
	private const int MIN_AD_INTERVAL = 30;

	public delegate void PrepareCallback();
	public PrepareCallback onPrepared;

	public int adInterval;
	public string configUrl = "http://games.example/followthedots/config.xml";
	public string crossPromoTag;

	private ConfigInfo configInfo;	

	void Start () {
		load();
	}

	public void load() {
		// Without a saved value, the inspector value of adInterval is kept.
		adInterval = PlayerPrefs.GetInt(KEY_ADINTERVAL, adInterval);
		crossPromoTag = PlayerPrefs.GetString(KEY_CROSSPROMO_TAG, "");
		StartCoroutine(readConfig(configUrl));
	}

	public bool shouldShowCrossPromo(string prefix){
		if(crossPromoTag.StartsWith(prefix) && PlayerPrefs.GetInt(KEY_CROSSPROMO_CHANGED, 0) == 1) {
			// Clearing the flag here makes this return true at most once per tag change.
			PlayerPrefs.SetInt(KEY_CROSSPROMO_CHANGED, 0);
			return true;
		}
		return false;
	}

	private void updateCrossPromo(string tag) {
		string oldTag = PlayerPrefs.GetString(KEY_CROSSPROMO_TAG, "");
		// Missing, blank or whitespace tags are ignored and the old tag is kept.
		if(tag != null && tag.Trim().Length > 0){
			if(oldTag != tag)
				PlayerPrefs.SetInt(KEY_CROSSPROMO_CHANGED, 1);
			crossPromoTag = tag;
			PlayerPrefs.SetString(KEY_CROSSPROMO_TAG, tag);
		}
		
	}

	private void updateAdInterval(int interval) {
		// Values outside 30 to 180 seconds are ignored, so the last accepted interval stays.
		if(interval >= MIN_AD_INTERVAL && interval <= MAX_AD_INTERVAL){
			adInterval = interval;
			PlayerPrefs.SetInt(KEY_ADINTERVAL, adInterval);
		}
	}

	private IEnumerator readConfig(string url) {
    WWW www = new WWW(url);
    yield return www;
    if(www.error == null && www.text != null) {
    	configInfo = ConfigInfo.fromText(www.text);
    	if(configInfo != null && configInfo.adInfo != null){
	    	updateAdInterval(configInfo.adInfo.adInterval);
	    	updateCrossPromo(configInfo.adInfo.crossPromo);
			if(onPrepared != null)
				onPrepared();
		}
	}else {
		Debug.LogError(www.error);
    }
}

}
