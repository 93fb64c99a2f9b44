/*
 * Persistent singleton that listens for the DesyncProgress message and opens the desync popup on
 * the popup stack.
 */
using UnityEngine;

public class DesyncTrigger : MonoBehaviour 
{
	public GameObject desyncPopup;
	public GameObject parent;
	
	private static DesyncTrigger _instance = null;
	
	public static DesyncTrigger Instance
	{
		get 
		{ 				
			return _instance; 
		}
	}
	
    // Awake is called when either loaded or instantiated
    void Awake()
    {
        // A later instance destroys itself, so only the first one survives scene loads and
        // listens.
        if (_instance)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }
	
	void OnEnable()
	{
		Messenger.AddListener("DesyncProgress", OnDesyncProgress);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("DesyncProgress", OnDesyncProgress);
	}
	
	void OnDesyncProgress()
	{
		// The prefab is instantiated under PopupStack first, then registered there as the open
		// popup.
		GameObject desync = NGUITools.AddChild(PopupStack.Instance.gameObject, desyncPopup);
		PopupStack.Instance.OpenPopup(desync, null);
	}
}
