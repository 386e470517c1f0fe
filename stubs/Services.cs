// Stand-ins for the online services the game calls: analytics (GoogleAnalytics), the games
// service (GooglePlayGames), ads (GoogleMobileAds.Api) and the store (Soomla.Store). None of them
// reaches a server: each prints what it is asked to do. Written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleAnalytics {
	/// <summary>Prints one line a hit with the fields a measurement hit carries.</summary>
	public static class Client {
		public static void SendScreenHit(string screenName) {
			Debug.Log("Analytics hit: t=screenview cd=" + screenName);
		}

		public static void SendEventHit(string category, string action, string label, long value, bool nonInteraction) {
			Debug.Log("Analytics hit: t=event ec=" + category + " ea=" + action + " el=" + label + " ev=" + value + " ni=" + (nonInteraction ? 1 : 0));
		}

		public static void SendTransactionHit(string transactionId, string affiliation, string currencyCode, double revenue, double tax, double shipping) {
			Debug.Log("Analytics hit: t=transaction ti=" + transactionId + " ta=" + affiliation + " cu=" + currencyCode + " tr=" + revenue + " tt=" + tax + " ts=" + shipping);
		}
	}
}

namespace GooglePlayGames {
	public class PlayGamesPlatform {
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		/// <summary>Shows the board as the engine's Social stand-in keeps it.</summary>
		public void ShowLeaderboardUI(string leaderboardId) { Social.showBoard(leaderboardId); }
	}
}

namespace GoogleMobileAds.Api {
	public class AdRequest {
		public class Builder {
			List<string> parts = new List<string>();

			public Builder AddTestDevice(string deviceId) { parts.Add("test device " + deviceId); return this; }
			public Builder AddKeyword(string keyword) { parts.Add("keyword " + keyword); return this; }
			public Builder TagForChildDirectedTreatment(bool tag) { parts.Add("child directed " + tag); return this; }
			public Builder AddExtra(string key, string value) { parts.Add(key + "=" + value); return this; }
			public AdRequest Build() { return new AdRequest { description = string.Join(", ", parts) }; }
		}

		internal string description;
	}

	public class AdFailedToLoadEventArgs : EventArgs {
		public string Message;
	}

	public class AdSize {
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition { Bottom }

	/// <summary>No ad network: loading succeeds at once, or fails while a test's noFill is set.</summary>
	public abstract class Ad {
		/// <summary>Stand-in only, for tests: the network has no ad to give.</summary>
		public static bool noFill;

		protected string kind, unitId;
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public void LoadAd(AdRequest request) {
			if (noFill) {
				Debug.Log("Ads: " + kind + " " + unitId + " failed to load: no fill");
				if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
				return;
			}
			Debug.Log("Ads: " + kind + " " + unitId + " loaded (" + request.description + ")");
			loaded = true;
			if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }

		protected void opening() {
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
		}

		public void Destroy() { Debug.Log("Ads: " + kind + " destroyed"); }
	}

	public class InterstitialAd : Ad {
		public InterstitialAd(string adUnitId) { kind = "interstitial"; unitId = adUnitId; }

		public void Show() {
			Debug.Log("Ads: interstitial shown");
			opening();
		}
	}

	public class BannerView : Ad {
		public bool showing { get; private set; }

		public BannerView(string adUnitId, AdSize size, AdPosition position) { kind = "banner"; unitId = adUnitId; }

		public void Show() { showing = true; }
		public void Hide() { showing = false; }
	}
}

namespace Soomla.Store {
	public interface IStoreAssets {
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType {
		public string productId;
		public double price;

		public PurchaseWithMarket(string productId, double price) { this.productId = productId; this.price = price; }
	}

	public class VirtualGood {
		public string name, description, itemId;
		public PurchaseType purchaseType;
	}

	/// <summary>A good bought once and kept.</summary>
	public class LifetimeVG : VirtualGood {
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) {
			this.name = name;
			this.description = description;
			this.itemId = itemId;
			this.purchaseType = purchaseType;
		}
	}

	public class VirtualCategory {
		public string name;
		public List<string> goodItemIds;

		public VirtualCategory(string name, List<string> goodItemIds) { this.name = name; this.goodItemIds = goodItemIds; }
	}

	public class VirtualCurrency { }

	public class VirtualCurrencyPack { }

	public static class SoomlaStore {
		public static void Initialize(IStoreAssets storeAssets) {
			Debug.Log("Store: economy version " + storeAssets.GetVersion() + " with " + storeAssets.GetGoods().Length + " goods");
		}
	}

	/// <summary>No billing here: every balance is 0, unpaid, unless a test's own GiveItem sets it.</summary>
	public static class StoreInventory {
		internal static Dictionary<string, int> balances = new Dictionary<string, int>();

		public static int GetItemBalance(string itemId) {
			return balances.TryGetValue(itemId, out int balance) ? balance : 0;
		}

		/// <summary>Stand-in only, for tests.</summary>
		public static void GiveItem(string itemId, int amount) {
			balances[itemId] = GetItemBalance(itemId) + amount;
		}
	}
}
