/*
 * Singleton that holds the level list. Load first replaces any current instance with one built
 * from the Resources prefab. It then requests the same-named prefab from bundle 400 and, if found,
 * swaps to that instance. The callback runs in either case, whether or not the bundle supplied the
 * prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataKeeper : MonoBehaviour
{
	private static DataKeeper _instance = null;

	public static string prefabName = "DataKeeper";
	public static int bundleUID = 400;

	public static DataKeeper Instance { 
		get { 
			return _instance;
		} 
	}

	public List<LevelData> levels;
	
    void Awake()
    {
		if(!_instance)
			_instance = this;
		else {
			// Later copies destroy themselves, so Instance stays with the first one until
			// RemoveSelf clears it.
			Destroy (gameObject);
		}
    }
	
	void RemoveSelf() {
		Destroy(gameObject);
		// Cleared immediately even though Destroy takes effect later, so the next instantiated
		// copy's Awake can claim the slot.
		_instance = null;
	}

	public static void Load(Callback loadedCallback) {

		if(_instance != null) {
			_instance.RemoveSelf();
		}

		Instantiate(Resources.Load<GameObject>(prefabName));
		// Unloading empties the bundle list, so LoadObjectAsync always finds no bundle and reloads
		// resources first.
		BundleManager.Instance.UnloadAll();
		BundleManager.Instance.LoadObjectAsync(bundleUID, prefabName, typeof(GameObject), (obj, immediate) => {
			GameObject pref = obj as GameObject;
			if(pref)
			{
				if(_instance != null) {
					_instance.RemoveSelf();
				}

				Instantiate(pref);
			}

			if(loadedCallback != null) {
				loadedCallback();
			}
		});
	}

}
