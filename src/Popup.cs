/*
 * Base popup component holding optional callbacks. The SM_ methods, Show and Hide each invoke
 * their callback only if it is set, and closing falls back to the popup stack.
 */
using UnityEngine;

public class Popup : MonoBehaviour {

	public bool freeToClose=false;
	public bool stopBubble=false;
	public bool oldTVEffect=false;
	
	/// <summary>
	/// Assigned directly from outside, e.g. PlayerSelectPopup.OnClosePopup invokes it.
	/// </summary>
	public Callback onCancel;
	public Callback onTimeOut;
	
	private Callback choice1;
	private Callback choice2;
	private Callback show;
	private Callback hide;
	
	
	public bool isBubbling = true;
	public bool useSimpleShader = true;
	
	
	
	public virtual Callback onChoice1
	{
		
		get { return choice1; }
		
		set { choice1 = value; }
		
	}
	
	public virtual Callback onChoice2
	{
		
		get { return choice2; }
		
		set { choice2 = value; }
		
	}
	
	public virtual Callback onShow
	{
		
		get { return show; }
		
		set { show = value; }
		
	}
	
	public virtual Callback onHide
	{
		
		get { return hide; }
		
		set { hide = value; }
		
	}


	#region messages
	
	/// <summary>
	/// With no onCancel set, closes the top popup on PopupStack instead.
	/// </summary>
	public void SM_ClosePopup() {
		if (onCancel != null) onCancel();
		else PopupStack.Instance.ClosePopup();
	}
	
	void SM_Choice1() {
		if (onChoice1 != null) onChoice1();
	}
	
	void SM_Choice2() {
		if (onChoice2 != null) onChoice2();
	}

	public void Show(){
		if(onShow != null)
			onShow();
	}
	public void Hide(){
		if(onHide != null)
			onHide();
	}
	
	#endregion

	void Start () {
	}

}
