/*
 * Tests the remote config, the cross-promotion popup and interstitial ads. config writes XML into
 * the saves folder and points CONFIG_URL at it, so later launches read it. gameOver touches just
 * off dot 1 to end an endless game and goes home, and adsShown counts printed ea=AdShown lines.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest {
	void config(string advertisement) {
		string file = Path.Combine(saves, "config.xml");
		File.WriteAllText(file, "<Config><Advertisement>" + advertisement + "</Advertisement></Config>");
		Environment.SetEnvironmentVariable("CONFIG_URL", new Uri(file).AbsoluteUri);
	}

	static bool popupShown { get { return find<PromoPopupControl>("PromoPopup").gameObject.activeSelf; } }

	[Fact]
	public void TheConfigReachesTheAdsAndTheCrossPromoPopupShowsOnceUntilItsLinkIsFollowed() {
		config("<AdInterval>45</AdInterval><CrossPromo>unmind-2</CrossPromo>");
		launch();
		Assert.Equal(45f, AdsManager.instance.adEnagementInterval);
		Assert.True(popupShown);
		// Once closed, the popup stays hidden for the rest of this launch and the next, as long as
		// the tag does not change.
		type("tap Close", "tap Endless", "wait 0.1", "back", "wait 0.1");
		Assert.False(popupShown);
		launch();
		Assert.False(popupShown);

		config("<AdInterval>45</AdInterval><CrossPromo>unmind-3</CrossPromo>");
		// A new tag brings the popup back. After Go opens its link and logs the selection, even a
		// newer tag does not show it.
		launch();
		type("tap Go");
		Assert.Contains("Open URL in browser: https://play.google.com/store/apps/details?id=com.example.promo2", printed);
		Assert.Contains("ec=CrossPromotion ea=Popup-Selected el=Unmind", printed);
		config("<AdInterval>45</AdInterval><CrossPromo>unmind-4</CrossPromo>");
		launch();
		Assert.False(popupShown);

		type("tap PromoGoonSchool");
		Assert.Contains("ec=CrossPromotion ea=Banner-Selected el=Goon School", printed);
	}

	[Fact]
	public void ABadConfigOrOutOfRangeValuesLeaveTheCachedOnes() {
		config("<AdInterval>45</AdInterval><CrossPromo>unmind-2</CrossPromo>");
		launch();
		// An interval of 500 and a blank tag are rejected, so the cached 45 and tag stay. Broken
		// XML logs an exception and also keeps them.
		config("<AdInterval>500</AdInterval><CrossPromo> </CrossPromo>");
		launch();
		Assert.Equal(45, DataManager.instance.cloudProvider.adInterval);
		Assert.Equal("unmind-2", DataManager.instance.cloudProvider.crossPromoTag);

		config("<AdInterval>60");
		launch();
		Assert.Contains("Exception: InvalidOperationException", printed);
		Assert.Equal(45, DataManager.instance.cloudProvider.adInterval);
		Assert.Equal("unmind-2", DataManager.instance.cloudProvider.crossPromoTag);
	}

	int adsShown { get { return printed.Split('\n').Count(l => l.Contains("ea=AdShown")); } }

	void gameOver() {
		type("tap Endless", "wait 0.1");
		DotControl first = Engine.objects.Select(g => g.GetComponent<DotControl>()).First(d => d != null && d.getIndex() == 1);
		touch(first.transform.position + new Vector3(0, 2.1f, 0));
		type("wait 4.5", "tap OverHome", "wait 0.1");
	}

	[Fact]
	public void AnInterstitialShowsAtGameOverOnlyPastTheIntervalEvenAfterAFailedLoadAndNotAfterRemoveAds() {
		launch();
		// With no fill, the first game over shows no ad. 125 seconds later, with fill, one ad
		// shows, and after remove-ads is given none more show.
		GoogleMobileAds.Api.Ad.noFill = true;
		DataManager.instance.lifetimeDotCount = 500;
		gameOver();
		Assert.Equal(0, adsShown);

		type("wait 115");
		GoogleMobileAds.Api.Ad.noFill = false;
		type("wait 10");
		gameOver();
		Assert.Equal(1, adsShown);

		type("wait 120");
		Soomla.Store.StoreInventory.GiveItem("Ads_RemoveAds", 1);
		gameOver();
		Assert.Equal(1, adsShown);
	}
}
