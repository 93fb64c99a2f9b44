/*
 * Tutorial panel that shows either a game object's view with its name and info, or a message with
 * an optional icon or prefab. Callers pass callbacks: onClose runs each time the panel is
 * disabled, and onClick runs when Next is pressed. While the panel is enabled, the
 * DisableCallbackForTutorial message clears both callbacks.
 */
using System;
using UnityEngine;

public class TutorialPopup : Popup
{
	public UILabel titlePopup;
	public UILabel descriptItem;
	public GameObject parentForPrefab;
	public UISprite iconTarget;
	public UISprite borderSprite;
	public UITexture textureCircle;

	private CallbackClosePopup close;   // Обратный вызов при закрытии окна tutorial
	private CallbackClosePopup click;
	public GameObject nextButton;
	public GameObject closeButton;


	public virtual CallbackClosePopup onClose 
	{
		get 
		{
			return this.close;
		}
		set
		{
			this.close = value;
		}
	}

	public virtual CallbackClosePopup onClick 
	{
		get 
		{
			return this.click;
		}
		set
		{
			this.click = value;
		}
	}

	public void UpdateTutorialInf(BaseObject target, bool isClose = false, CallbackClosePopup callBack = null)
	{

		// The close callback is replaced only when a close is requested and a callback is given;
		// otherwise any earlier callback stays.
		if (isClose && callBack!=null) 
		{
			this.onClose = callBack;
		}

		// A null target returns before anything is shown, but after any callback above has been
		// stored.
		if (target == null)
		{ 
            if (GameSettings.debugMode)
			    Debug.LogWarning ("Tutorial close, target object is null");
			return;
		
		}

		GameObject go = NGUITools.AddChild(this.parentForPrefab, target.view);

		// Shifter views get their particle cutters switched to show particles.
		if (target is Shifter)
        {
            ParticleCutter[] cutters = go.GetComponentsInChildren<ParticleCutter>();
            foreach (ParticleCutter cutter in cutters)
            {
                cutter.showParticle = true;
            }
        }


		go.transform.localScale = Vector3.one * 1.3f;

	
		if (string.IsNullOrEmpty (target.GetInfo())) {
			descriptItem.gameObject.SetActive(false);
		} else {
			descriptItem.gameObject.SetActive(true);
			descriptItem.text = target.GetInfo();
		}

		this.titlePopup.text = target.GetName ();

	}

	public void UpdateTutorialInf(string message, Vector3 targetPosition, bool isClose, CallbackClosePopup closeCallback, bool withButton = false, CallbackClosePopup clickCallback = null,string imgName = null, string description = null)
	{
		// onClose is always overwritten, so a null closeCallback clears an earlier one, while
		// onClick changes only when a callback is given.
		this.onClose = closeCallback;
		if (clickCallback != null) 
		{
			this.onClick = clickCallback;
		}

		// The Next button is only switched on here, never off.
		if (withButton) 
		{
			nextButton.SetActive(true);
		}
     
		// With no image name, the plain message layout is used; otherwise an icon or a prefab is
		// added.
		if (string.IsNullOrEmpty (imgName)) {
			UpdateTutorialInf(message, targetPosition, isClose);

		} else {
			UpdateTutorialInfWithIcon (message, targetPosition, isClose,imgName, description);
		}
	}

	public void UpdateTutorialInf(string message, Vector3 target, bool isClose) 
	{
		this.titlePopup.text = message;
		this.titlePopup.color = Color.white;
		this.titlePopup.gameObject.transform.localPosition = Vector3.zero;

		this.descriptItem.gameObject.SetActive (false);
		// The plain layout fixes the border at 1000 by 450 and hides the description.
		borderSprite.height = 450;
		borderSprite.width = 1000;
        closeButton.SetActive(isClose);
	}

	private void UpdateTutorialInfWithIcon(string message, Vector3 target, bool isClose , string imgName, string description)
	{
		GameObject prefab = ObjectManager.Instance.GetPrefabByName (imgName);
		// A prefab with that name takes precedence; otherwise imgName is used as a sprite name on
		// iconTarget.
		if (prefab != null) 
		{
			GameObject go = NGUITools.AddChild (this.parentForPrefab, prefab);
			go.transform.localScale = Vector3.one * 1.3f;
			this.iconTarget.gameObject.SetActive (false);
		}
		else 
		{
			iconTarget.gameObject.SetActive(true);
			iconTarget.spriteName = imgName;
		}
	
		this.titlePopup.text = message;
		this.titlePopup.color = new Color32 (150, 255, 204, 255);
	
		this.descriptItem.text = description;
		
		closeButton.SetActive(isClose);
	}

	void OnEnable()
	{
		Messenger.AddListener("DisableCallbackForTutorial",ClearCallback);
        PopupStack.Instance.HideSimpleShader();
	}

	void OnDisable()
	{
		if (onClose != null)
		{
			onClose();
		}

		Messenger.RemoveListener("DisableCallbackForTutorial",ClearCallback);
	}

    public delegate void CallbackClosePopup();

	void OnDestroy()
	{
		GameObject.Destroy (this);
	}

	public void OnClickButtonNext ()	// нажали кнопку "Дальше"
	{
		if (onClick != null)
		{
			onClick();
		}
	}

	private void ClearCallback()	//убирает delegate для учебника. чтобы при анимации удаления не вызывались события
	{
		// Removing a delegate from itself leaves null, so the null checks in OnDisable and
		// OnClickButtonNext skip the calls.
		this.close = (CallbackClosePopup)Delegate.RemoveAll(close, close);
		this.click = (CallbackClosePopup)Delegate.RemoveAll(click, click);
	}
}
