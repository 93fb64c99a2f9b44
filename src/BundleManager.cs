/*
 * Lazily created singleton that holds the bundle list and serves assets from it. LoadObjectAsync
 * runs a coroutine. When the bundle is absent or not loaded, it calls LoadResources and waits
 * while IsLoading is true. It then loads the named asset asynchronously and passes the result to
 * the callback, with a flag for whether everything finished in the calling frame. Load searches
 * the loaded bundles in order. UnloadAll releases downloads and bundles and clears the list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class BundleManager: MonoBehaviour
{
	static BundleManager mInstance = null;
	
	public static bool isActive { get { return mInstance != null; } }
	
	/// <summary>
	/// Uses an instance already in the scene first and creates a persistent one only when none
	/// exists.
	/// </summary>
	public static BundleManager Instance { get {
			if (mInstance == null)
			{
				mInstance = UnityEngine.Object.FindObjectOfType(typeof(BundleManager)) as BundleManager;
				
				if (mInstance == null)
				{
					GameObject go = new GameObject("_BundleManager");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<BundleManager>();
				}
			}
			return mInstance;
		}
	}

	public bool IsLoading { get; private set; }
	private BundleData[] bundles;

	void Awake() {
		IsLoading = false;

		// Keeps the first instance alive across scene loads and destroys duplicate objects.
		if (mInstance == null || mInstance == this) {
			mInstance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
			Destroy(gameObject);
	}

	public BundleData GetBundleData(int uid)
	{
		if(bundles == null)
			return null;

		// Linear search in which the first bundle with a matching uid wins; returns null when
		// there is no list yet.
		for(int i = 0; i < bundles.Length; i++)
		{
			if(bundles[i].uid == uid)
				return bundles[i];
		}
		
		return null;
	}

	public void LoadResources() {
		// Ignored while a load is running, so callers that arrive meanwhile wait on the same
		// IsLoading flag.
		if(IsLoading) {
			return;
		}

		StartCoroutine(SC_LoadResources());
	}

	public void UnloadAll() {
		if (bundles == null) {
			return;
		}

		foreach (BundleData data in bundles) {
			data.DisposeDownloader();
			data.UnloadAsset();
		}

		bundles = null;
	}

	// Async bundles load.

	public void LoadObjectAsync(int bundleUID, string objectName, Type objectType, Callback<UnityEngine.Object, bool> callback) {
		StartCoroutine(SC_LoadObjectAsync(bundleUID, objectName, objectType, callback));
	}

	IEnumerator SC_LoadObjectAsync(int bundleUID, string objectName, Type objectType, Callback<UnityEngine.Object, bool> callback) {
		int startFrame = Time.frameCount;
		BundleData data = GetBundleData(bundleUID);

		if(data == null || data.assetBundle == null) {
			Instance.LoadResources();

			while(Instance.IsLoading) {
				yield return null;
			}

			// Looked up again because loading may have replaced the list. The result can still be
			// null, and then the callback gets a null object.
			data = Instance.GetBundleData(bundleUID);
		}

		UnityEngine.Object resObj = null;
		if(data != null && data.assetBundle != null) {
			AssetBundleRequest request = data.assetBundle.LoadAsync(objectName, objectType); 
				
			// Skips the yield when the request has already completed.
			if(!request.isDone) {
				yield return request;
			}
			
			resObj = request.asset;
		}
		
		if(callback != null) {
			// True only when no yield happened, which means the callback ran synchronously inside
			// the LoadObjectAsync call.
			callback(resObj, Time.frameCount == startFrame);
		}
	}

	public UnityEngine.Object Load(string path) {
		if (bundles == null || bundles.Length == 0) {
			return null;
		}

		foreach(BundleData d in bundles) {
			// When several bundles contain the same path, the one earliest in the list is used.
			if(d.assetBundle != null && d.assetBundle.Contains(path)) {
				return d.assetBundle.Load(path);
			}
		}

		return null;
	}

	public UnityEngine.Object Load(string path, Type type) {
		if (bundles == null || bundles.Length == 0) {
			return null;
		}
		
		foreach(BundleData d in bundles) {
			if(d.assetBundle != null && d.assetBundle.Contains(path)) {
				return d.assetBundle.Load(path, type);
			}
		}
		
		return null;
	}
}
