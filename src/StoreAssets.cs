using Soomla.Store;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In your Unity project: Use this as an example for creating your game's economy
/// or just delete this script.
/// </summary>
public class StoreAssets : IStoreAssets {

    StoreProvider provider;

    public StoreAssets(StoreProvider provider)
    {
        this.provider = provider;
    }
	
	/// <summary>
	/// A lifetime good is bought once and kept. Its item id must equal REMOVEADS_ITEM_ID so the
	/// category lists it.
	/// </summary>
	public static VirtualGood REMOVEADS = new LifetimeVG (
		"Remove Ads",						// name,
		"no more ads",						// description
		"Ads_RemoveAds",					// item id
		new PurchaseWithMarket(
			REMOVEADS_PRODUCT_ID,			// product id
            1.99f)							// price
	);

	/// <summary>
	/// Initialising these statics before the constants below is fine, because const values are
	/// fixed at compile time.
	/// </summary>
	public static VirtualCategory ADS_CATEGORY = new VirtualCategory (
		"Ads", new List<string>(new string[] { REMOVEADS_ITEM_ID })
	);

	private const string REMOVEADS_PRODUCT_ID = "com.example.followthedots.ads_removeads";
	public const string REMOVEADS_ITEM_ID = "Ads_RemoveAds";
	
	/// <summary>
	/// The version comes from the provider passed in, which must not be null.
	/// </summary>
	public int GetVersion ()
	{
		return provider.version;
	}

	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[0];
	}
	
	public VirtualGood[] GetGoods() {
		return new VirtualGood[]{ REMOVEADS };
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[0];
	}
	
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{ ADS_CATEGORY };
	}
}
