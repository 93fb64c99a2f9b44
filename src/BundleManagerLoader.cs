/*
 * The loading half of BundleManager: reads the bundle list (a JSON array of {uid, url, version}
 * shipped as the text asset Resources/Bundles), downloads each bundle through the cache and keeps
 * its AssetBundle, or null when the download failed. Without a list the bundle set is empty, so
 * callers fall back to what Resources holds.
 */
using UnityEngine;
using System.Collections;

public partial class BundleManager
{
	public static string bundleListName = "Bundles";

	IEnumerator SC_LoadResources()
	{
		IsLoading = true;

		TextAsset list = Resources.Load<TextAsset>(bundleListName);
		ArrayList entries = list != null ? MiniJsonExtensions.arrayListFromJson(list.text) : null;
		bundles = entries != null ? entries.toArray<BundleData>() : new BundleData[0];

		foreach (BundleData data in bundles)
		{
			data.Download();
			yield return data.downloader;

			data.assetBundle = string.IsNullOrEmpty(data.downloader.error) ? data.downloader.assetBundle : null;
			data.DisposeDownloader();
		}

		IsLoading = false;
	}
}
