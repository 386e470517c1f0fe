/*
 * A one-time popup. show activates it only when the cloud provider allows the promotion and the
 * stored clicked flag is still 0. Following the link sets that flag to 1, so later show calls
 * leave the popup hidden.
 */
using UnityEngine;

public class PromoPopupControl : MonoBehaviour {
	
	private const string KEY_UNMIND_PROMO_CLICKED = "#upc";
	
	public string unmindUrlAndroid;
	public string unmindUrlIos;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void show() {
        if (DataManager.instance.cloudProvider.shouldShowCrossPromo("unmind"))
        {
		    if (PlayerPrefs.GetInt(KEY_UNMIND_PROMO_CLICKED, 0) == 0) {
			    this.gameObject.SetActive(true);
		    }
        }
	}
	
	public void dismiss() {
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The popup is hidden before the URL opens, and the flag is written only after the URL is
	/// opened.
	/// </summary>
	public void gotoUnmindPage() {
		this.dismiss();
		Application.OpenURL(unmindUrlAndroid);
		PlayerPrefs.SetInt(KEY_UNMIND_PROMO_CLICKED, 1);
		Analytics.logCrossPromotion("Popup", "Selected", "Unmind");
	}
}
