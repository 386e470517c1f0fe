/*
 * Keeps one persistent interstitial ad controller that preloads an ad shortly before the
 * engagement interval runs out and shows it only when the game asks and every gate passes. Awake
 * makes the singleton and calls scheduleAdLoad. That reads the interval from the cloud provider,
 * stamps the time and invokes loadInterstitial AD_LOAD_TIME seconds before the interval ends.
 * showInterstitialAd checks the gates and invokes popupInterstitial after launchDelay seconds.
 * When an ad opens, its handler calls scheduleAdLoad again, so the clock and the next preload
 * restart from that moment, while a failed load retries on its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour {

  private const string ADID_MAIN_INTERSTITIAL = "Main Interstitial Ad";
  private const float CHECK_INTERVAL = 2.0f;
  private const string KEY_ENGAGEMENT_INTERVAL = "EngInt";
  private const float AD_LOAD_TIME = 10.0f;

  /// <summary>
  /// Set by the first Awake. Later copies destroy themselves, so other scripts reach the live
  /// controller through this field.
  /// </summary>
  public static AdsManager instance;
  /// <summary>
  /// Seconds between shown ads. Each onCloudPrepared call replaces it with the cloud provider's
  /// adInterval.
  /// </summary>
  public float adEnagementInterval = 120.0f;
  /// <summary>
  /// Seconds between a successful showInterstitialAd call and the ad actually popping up.
  /// </summary>
  public int launchDelay = 2;

  private BannerView bannerView;
  private InterstitialAd interstitial;
  public bool enableAds = false;
  /// <summary>
  /// Time.time when the interval clock last restarted; isPastEngagementInterval measures from here.
  /// </summary>
  private float lastAdEngagementTime = 0.0f;

  private int adShown = 0;
  private System.Random random;

  void Awake () {   
    // Unity's bool test on an Object treats a destroyed instance as absent, so a new object takes
    // over in that case. scheduleAdLoad here dereferences DataManager.instance, which must already
    // be set.
    if (!instance) {
      random = new System.Random(Random.Range(100, 10000));
      DontDestroyOnLoad(this.gameObject);
      instance = this;
      scheduleAdLoad();
    }else if (instance != this){
      Destroy(this.gameObject);
    }
  }

  // Use this for initialization
  void Start () {
    // Subscribing lets a config download that finishes later update the interval; until then the
    // value read in Awake stays.
    DataManager.instance.cloudProvider.onPrepared += onCloudPrepared;
  }

  void OnDestroy () {
    if(interstitial != null) {
      print("Destroy interstitial");
      interstitial.Destroy();
    }

    if(bannerView != null) {
      bannerView.Destroy();
    }
  }

  private void onCloudPrepared() {
    adEnagementInterval = DataManager.instance.cloudProvider.adInterval;
    print("Ad Interval is " + adEnagementInterval);
  }

  private void scheduleAdLoad() {
    onCloudPrepared();
    lastAdEngagementTime = Time.time;
    // Invoke finds the method by its name string, so renaming loadInterstitial silently stops the
    // preload. With the default 120 s interval, the preload starts at 110 s.
    Invoke("loadInterstitial", adEnagementInterval - AD_LOAD_TIME);
  } 

  public void loadInterstitial(){
    // Only ask for add when required
    if(interstitial == null || !interstitial.IsLoaded())
      requestInterstitial();
  }

  /// <summary>
  /// Returns true when the popup has been scheduled, not when the ad is on screen.
  /// popupInterstitial calls Show without checking these gates again after the delay.
  /// </summary>
  public bool showInterstitialAd(){
    bool showed = false;
    if(enableAds && !areAdsRemoved() && isPastEngagementInterval() && interstitial != null && interstitial.IsLoaded()) {
      print("Show interstitial");
      Invoke("popupInterstitial", launchDelay);
      showed = true;
    }
    return showed;
  }

  private void popupInterstitial() {
    interstitial.Show();
  }

  public void showBannerAd(bool show) {
    // Does nothing until a banner has been created.
    if(bannerView != null) {
      if(show) {
          bannerView.Show();
      }else{
          bannerView.Hide();
      }
    }
  }

  private void requestBanner()
  {
      string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

      bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
      AdRequest request = createAdRequest();
      // Register for ad events.
      bannerView.OnAdLoaded += HandleAdLoaded;
      bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
      bannerView.OnAdOpening += HandleAdOpening;
      bannerView.OnAdClosed += HandleAdClosed;
      bannerView.OnAdLeavingApplication += HandleAdLeavingApplication;
      // Load a banner ad.
      bannerView.LoadAd(request);
      // The banner stays hidden after loading until showBannerAd(true) is called.
      bannerView.Hide();
  }

  private void requestInterstitial()
  {
    string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

    // The previous interstitial is spent or failed; release it before making a new one.
    if(interstitial != null) {
      interstitial.Destroy();
    }
    // Create an interstitial.
    interstitial = new InterstitialAd(adUnitId);
    // Register for ad events.
    interstitial.OnAdLoaded += HandleInterstitialLoaded;
    interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
    interstitial.OnAdOpening += HandleInterstitialOpened;
    interstitial.OnAdClosed += HandleInterstitialClosed;
    interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
    // Load an interstitial ad.
    interstitial.LoadAd(createAdRequest());
  }

  private AdRequest createAdRequest()
  {
      return new AdRequest.Builder()
              .AddTestDevice("SIMULATOR")       // Simulator.
              .AddKeyword("game")
              .TagForChildDirectedTreatment(false)
              .AddExtra("color_bg", "9B30FF")
              .Build();
  }

  private bool isPastEngagementInterval(int offset = 0) {
    // The comparison is strictly greater. With interval 120 and lastAdEngagementTime 50, this is
    // false at 170 and true after it; a positive offset makes it true that many seconds earlier.
    return (Time.time - lastAdEngagementTime) > (adEnagementInterval - offset);
  }

  private bool areAdsRemoved() {
    // Once the store reports the remove-ads item as purchased, showInterstitialAd refuses whatever
    // enableAds says.
    return StoreManager.instance.provider.isItemPurchased("Ads_RemoveAds");
  }

  private void saveEngagementTime() {
    PlayerPrefs.SetInt(KEY_ENGAGEMENT_INTERVAL, (int)(Time.time - lastAdEngagementTime));
  }

  private void loadEngagementTime() {
    lastAdEngagementTime = PlayerPrefs.GetInt(KEY_ENGAGEMENT_INTERVAL, 0);
  }

  // Below here are handlers for banners.
  public void HandleAdLoaded(object sender, System.EventArgs args)
  {
    print("HandleAdLoaded event received.");
  }

  public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
  {
    print("HandleFailedToReceiveAd event received with message: " + args.Message);
  }

  public void HandleAdOpening(object sender, System.EventArgs args)
  {
    print("HandleAdOpening event received");
  }

  void HandleAdClosing(object sender, System.EventArgs args)
  {
    print("HandleAdClosing event received");
  }

  public void HandleAdClosed(object sender, System.EventArgs args)
  {
    print("HandleAdClosed event received");
  }

  public void HandleAdLeavingApplication(object sender, System.EventArgs args)
  {
    print("HandleAdLeavingApplication event received");
  }

    // Below here are handlers for interstitials.
  public void HandleInterstitialLoaded(object sender, System.EventArgs args)
  {
    print("HandleInterstitialLoaded event received.");
  }

  public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
  {
    print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
    // Only an opened ad schedules the next load, so a failed one asks again after AD_LOAD_TIME.
    Invoke("loadInterstitial", AD_LOAD_TIME);
  }

  public void HandleInterstitialOpened(object sender, System.EventArgs args)
  {
    print("HandleInterstitialOpened event received");
    // Restarting the clock here makes the interval count from when an ad opens, not from when it
    // was requested or loaded.
    scheduleAdLoad();
    Analytics.logAdShown(ADID_MAIN_INTERSTITIAL);
  }

  void HandleInterstitialClosing(object sender, System.EventArgs args)
  {
    print("HandleInterstitialClosing event received");
  }

  public void HandleInterstitialClosed(object sender, System.EventArgs args)
  {
    print("HandleInterstitialClosed event received");
    Analytics.logAdClosed(ADID_MAIN_INTERSTITIAL);
  }

  public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)
  {
    print("HandleInterstitialLeftApplication event received");
    Analytics.logAdClicked(ADID_MAIN_INTERSTITIAL);
  }

}
