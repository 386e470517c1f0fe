using UnityEngine;
using Soomla.Store;

/// <summary>
/// The game's store: hands the economy to the store on start and answers from its inventory.
/// </summary>
public class StoreProvider : MonoBehaviour {

	public int version = 1;

	// Use this for initialization
	void Start () {
		SoomlaStore.Initialize(new StoreAssets(this));
	}

	public bool isItemPurchased(string itemId) {
		return StoreInventory.GetItemBalance(itemId) > 0;
	}
}
