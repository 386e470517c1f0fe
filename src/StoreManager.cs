/*
 * Keeps one persistent StoreManager. The first instance survives scene loads, publishes itself in
 * instance and caches its StoreProvider. Any later copy destroys its whole GameObject in Awake.
 */
using UnityEngine;
using Soomla.Store;

/// <summary>
/// RequireComponent guarantees the StoreProvider that initialize fetches with GetComponent.
/// </summary>
[RequireComponent (typeof (StoreProvider))]
public class StoreManager : MonoBehaviour {
	public static StoreManager instance;

    public StoreProvider provider;

	// Use this for initialization
	void Awake () {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
            initialize();
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
	}

    void initialize()
    {
        this.provider = GetComponent<StoreProvider>();
    }

}
