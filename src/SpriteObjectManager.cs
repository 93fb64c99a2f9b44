/*
 * Keeps one manager reachable through Instance, and a duplicate destroys its own GameObject; the
 * public pair set is not filled here.
 */
using System.Collections.Generic;
using UnityEngine;


public class SpriteObjectManager : MonoBehaviour
{
	public HashSet<KeyValuePair<string, UISprite>> sprites;
	static SpriteObjectManager _instance;
	public static SpriteObjectManager Instance { get { return _instance; } }

	void Awake()
	{
		if (_instance == null) {
			_instance = this;
		} else {
			Destroy(gameObject);
		}
	}
}
