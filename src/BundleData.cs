/*
 * Describes one downloadable asset bundle by uid, URL template and version, and holds its download
 * request and its loaded bundle. Url expands the {PLATFORM} placeholder on each read. Download
 * starts a cache-or-download request. DisposeDownloader and UnloadAsset release the two handles
 * separately and do nothing when theirs is already null.
 */
using UnityEngine;
using System.Collections;

public class BundleData : JsonInterface {

	public int uid;
	public int version;

	public AssetBundle assetBundle;
	public WWW downloader;


	string url;
	public string Url
	{
		get
		{
			// Replace the keys
			string _platfromVersion = Platform.GetName()+"_"+Version.PlatformVersion+"_"+Version.BundleVersion;
			
			// For example "b/{PLATFORM}/x" becomes "b/" plus the platform name, platform version
			// and bundle version joined by underscores, then "/x".
			return url.Replace("{PLATFORM}", _platfromVersion);
		}
	}
	
	public bool IsCached
	{
		get
		{
			if(GameSettings.debugMode){
				Debug.Log ("Is cached: "+Url+" :: "+version.ToString() + " :: "+Caching.IsVersionCached(Url,version).ToString());
			}
			return Caching.IsVersionCached(Url, version);
		}
	}
	
	public void Download()
	{
		// Repeated calls keep the existing request instead of starting another.
		if(downloader != null)
			return;
		
		downloader = WWW.LoadFromCacheOrDownload(Url, version);
	}
	
	public void DisposeDownloader()
	{
		if(downloader == null)
			return;
		
		downloader.Dispose();
		downloader = null;
	}
	
	public void UnloadAsset()
	{
		if(assetBundle == null) return;
		
		// Unload(true) also destroys the objects already loaded from this bundle.
		assetBundle.Unload(true);
		assetBundle = null;
	}
	
	public override void FromJson (Hashtable json)
	{
		if(json.Contains("uid"))
			uid = json.GetInt32("uid");
		if(json.Contains("url"))
			url = (string)json["url"];
		if(json.Contains("version"))
			version = (int)json["version"];
	}

	public override void ToJsonObject (Hashtable json)
	{
		json["uid"] = uid;
		json["url"] = url;
		json["version"] = version;
	}

}
