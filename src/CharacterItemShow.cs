/*
 * Renders one character card in a scrolling character list: its name, description, energy, bonuses
 * and an image that is a sprite, texture or animated model. It also shows an action button whose
 * look depends on ownership and unlock state. UpdateCharecterItem fills the card and reruns on
 * enable and on purchase or character-change messages. OnClick forwards to the stored callback or
 * makes the character current. Each LateUpdate can enlarge the card and fade in its background and
 * title as it nears the scroll view's centre, and it tilts the buy badge while the list scrolls.
 */
using System;
using UnityEngine;
using System.Collections;

public class CharacterItemShow : MonoBehaviour 
{
	public delegate void CallbackHandler (PlayerCharacter playerCharacter, bool withPurchasePopup); // Type of Callback
	public delegate void CallbackClick (PlayerCharacter playerCharacter); // Type of Callback
	public UILabel titleLabel;
	public UILabel energyLabel;

	public GameObject playerDescription;
	public GameObject energyDesc;
	public GameObject description1;
	public GameObject description2;
	public UISprite arrowDescription;

	public UISprite characterSprite;
	public UITexture characterTexture;
	public UISprite characterBackground;


	public PlayerCharacter playerCharacter;

	private CharacterItemShow.CallbackHandler click;
	private CharacterItemShow.CallbackClick clickItem;

	public GameObject descriptionPanel;
	public UILabel bonusTime;
	public UILabel bonusMove;
	public UILabel bonusMegaJump;
	public UITable bonusTable;

	public UISprite bonusBuySprite;


	/// <summary>
	/// Shader given to the character texture while the character is still locked, in place of the
	/// unlit transparent shader used once unlocked.
	/// </summary>
	public Shader shaderBlack;

	public UILabel buttonLabel;
	public UISprite buttonSprite;
	public UISprite buttonBackgroundSprite;
	public UISprite buttonActiveSprite;
	public UILabel buuttonActiveLabel;
	public Collider2D buttonCollider;
	public bool usingAnimated = false;
	public bool usingTexture = false;
	public bool withScale = false;
	public bool withPurchasePopup = true;

	public Transform scaleObject;
	public UILabel priceCharacter;
	private UIScrollView mScrollView;
	/// <summary>
	/// World corners of the parent scroll view's panel, cached for CalculateScale. They are
	/// refreshed on panel geometry updates and on resume, and cleared on disable. Elements 0 and 2
	/// are opposite corners, so their midpoint is the panel centre.
	/// </summary>
	private Vector3[] corners;

	private GameObject playerAnimatedGo;
	public  Transform animatedMarker;

	/// <summary>
	/// Distance from the panel centre to this card, plus the value from the previous scale pass,
	/// used to skip passes where nothing moved.
	/// </summary>
	private float currentKoef;
	private float addScale;
	private float prevKoef;
	/// <summary>
	/// Cards closer than startDistance world units to the centre are enlarged; deltaScale is the
	/// largest input handed to animationCurveScale, reached at distance 0.
	/// </summary>
	private float startDistance = 0.2f;
	private float deltaScale = 0.2f;
	private float addAlpha;
	private bool rotating;
	/// <summary>
	/// Scaling gate: false until WaitAndScale has let three frames end after enable, and reset to
	/// false on disable.
	/// </summary>
	private bool withCalculateScale = true;
	public UILabel fullDescription;

	public UIButton uiButton;

	private AnimationCurve animationCurve = new AnimationCurve(
		new Keyframe(0f,0f, 0, 1),
		new Keyframe(0.5f,0.5f, 0.5f, 0.7f),
		new Keyframe(1f,1f, 1, 0));


	/// <summary>
	/// Maps addScale, which stays within 0..deltaScale, to the extra scale; its keys lie on y = x,
	/// so for example 0.15 gives about 0.15.
	/// </summary>
	private AnimationCurve animationCurveScale = new AnimationCurve(
		new Keyframe(0f,0f, 0, 1),
		new Keyframe(0.1f,0.1f, 0.15f, 0.15f),
		new Keyframe(0.2f,0.2f, 0.2f, 0.2f));

	#region test
	public bool UseForTest;
	private Vector3 baseColor = new Vector3(0.07f, .29f, 0.38f);
	private Vector3 startColor;
	private float colorDecrement;
	private float waitAfterGo = .3f;
	private float speedToColorWhite = 0.15f;
	private float speedToColorNative = 0.1f;
	/// <summary>
	/// Buy badge tilt in degrees. Scrolling pushes it within -30..30, and a still scroll view walks
	/// it back to 0 by 2 per frame.
	/// </summary>
	private int buySpriteTilt;

	private float koefScale = 1.0f;
	private float waitAfterScale = .2f;
	private float toScale = 1.2f;
	private float speedScaleUp = 0.02f;
	private float speedScaleDown = 0.02f;

	#endregion


	public bool updateBackground = true;

	/// <summary>
	/// X of the scroll view's moving transform from the last stored sample. float.MinValue means no
	/// sample yet, so the first call only records one.
	/// </summary>
	private float previousPositionX = float.MinValue;
	/// <summary>
	/// Per-frame moves under betweenTwoPosition count as still. Otherwise the delta is multiplied
	/// by koefForMove and truncated to int, so moves under 0.01 units tilt nothing, e.g. 0.008 *
	/// 100 = 0.8 becomes 0.
	/// </summary>
	private float betweenTwoPosition = .005f;
	private int koefForMove = 100;

	/// <summary>
	/// Set from outside; it picks the animated model over the static image and must be true for
	/// OnNextInfoClick to flip the description.
	/// </summary>
	public bool IsFocussed {get;set;}

	public virtual CharacterItemShow.CallbackHandler onClick
	{
		get
		{
			return click;
		}
		set
		{
			this.click = value;
		}
	}


	public virtual CharacterItemShow.CallbackClick onTapItem
	{
		get
		{
			return clickItem;
		}
		set
		{
			this.clickItem = value;
		}
	}

	/// <summary>
	/// These subscriptions are undone in OnDisable. The card is redrawn at once and the description
	/// reset to its first face.
	/// </summary>
	public void OnEnable()
	{
		Messenger.AddListener("PurchaseCharacter", UpadteInformnationAboutCh);
		Messenger.AddListener<PlayerCharacter>("ChoseNewCharacter", UpadteInformnationAboutCh);
		EnergySystem.Instance.energyChangedEvent += UpdateEnergyLabel;


		UpadteInformnationAboutCh();
		SwitchDescription(false);

		if (withScale)
		{
			StartCoroutine (WaitAndScale ());
		}
	}

	private void UpdateScale()
	{
		withCalculateScale = true;
		if (mScrollView != null)
		{
			mScrollView.panel.onGeometryUpdated -= UpdateScale;
		}
	}
	/// <summary>
	/// Scaling resumes only after three end-of-frame waits following enable.
	/// </summary>
	private IEnumerator WaitAndScale()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		withCalculateScale = true;
	}

	/// <summary>
	/// Panel geometry updates re-cache the corners, so the centre used by CalculateScale follows
	/// panel resizes.
	/// </summary>
	private void Start()
	{
		if (mScrollView == null)
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

		if (mScrollView!=null)
			mScrollView.panel.onGeometryUpdated += RecalculateCornerInScrollView;

		ResetRotationForBuySprite();
	}


	/// <summary>
	/// Clearing the corners, koefs and gate makes the next enable measure from scratch, and the
	/// scale object returns to normal size. EnergySystem.Instance is checked because it may be null
	/// here.
	/// </summary>
	public void OnDisable()
	{

		Messenger.RemoveListener("PurchaseCharacter", UpadteInformnationAboutCh);
		Messenger.RemoveListener<PlayerCharacter>("ChoseNewCharacter", UpadteInformnationAboutCh);
		if (EnergySystem.Instance!=null)
			EnergySystem.Instance.energyChangedEvent -= UpdateEnergyLabel;
		if (mScrollView != null)
			mScrollView.panel.onGeometryUpdated -= RecalculateCornerInScrollView;

		corners = null;
		prevKoef = currentKoef = 0;
		withCalculateScale = false;
		if (scaleObject!=null)
			scaleObject.localScale = Vector3.one;
	}
	/// <summary>
	/// Matches the ChoseNewCharacter message signature; the argument is ignored and this card's own
	/// character is redrawn.
	/// </summary>
	private void UpadteInformnationAboutCh(PlayerCharacter playerCharacters)
	{
	    this.UpadteInformnationAboutCh();
	}

    public void UpadteInformnationAboutCh()
	{
		if (playerCharacter == null)
			return;

        this.UpdateCharecterItem(this.playerCharacter);
	}

	public void UpdateCharecterItem(PlayerCharacter characterInfo, CharacterItemShow.CallbackHandler click)
	{
		this.onClick = click;
        this.UpdateCharecterItem(characterInfo);
	}

	public void UpdateCharecterItem(PlayerCharacter characterInfo, CharacterItemShow.CallbackHandler click, CharacterItemShow.CallbackClick tapItem)
	{
		this.onClick = click;
		this.onTapItem = tapItem;
        this.UpdateCharecterItem(characterInfo);
	}

	/// <summary>
	/// A character counts as unlocked when its level is passed, it is available, or isBouth is 1.
	/// An unlocked card shows the animated model, created once under animatedMarker, and either the
	/// texture with the unlit shader or the sprite named by workName. A locked card shows the same
	/// image, using shaderBlack when it is a texture.
	/// </summary>
	public void UpdateCharecterItem(PlayerCharacter characterInfo)
	{
		if (titleLabel == null || energyLabel == null)
		{
			if (GameSettings.debugMode)
				Debug.LogWarning("In characterItemShow somesing is null");
		
			return;
		}
		rotating = false;
		this.playerCharacter = characterInfo;
		// Localization keys are built from workName, e.g. workName "x" reads "const_x" for the
		// title and "const_x_Description" for the full text.
		titleLabel.text = Localization.Get("const_"+characterInfo.characterData.workName);
        if (fullDescription!=null)
            fullDescription.text = Localization.Get(string.Format("const_{0}_Description", characterInfo.characterData.workName));

		if (LevelStateManager.Instance.IsLevelPassed(characterInfo.characterData.levelAvailable) || characterInfo.available || characterInfo.isBouth == 1)
		{
			if (usingAnimated)
			{
				if (playerAnimatedGo == null)
				{
					playerAnimatedGo = NGUITools.AddChild(animatedMarker.gameObject, PlayersController.Instance.ReturnPlayerCog(characterInfo));
					playerAnimatedGo.transform.localPosition = Vector3.zero;
				}
				// The focused card shows the model and hides the static image; other cards do the
				// reverse.
				TurnOnAnimatedView(IsFocussed);
               
            }
            if (usingTexture)
			{
				characterTexture.mainTexture = (Texture)Resources.Load(characterInfo.characterData.workName);
				characterTexture.shader = Shader.Find("Unlit/Transparent Colored");
				characterTexture.MarkAsChanged();
			}
			else
			{
				characterSprite.spriteName = characterInfo.characterData.workName;
			}
		}
		else
		{
			if (usingTexture)
			{
				characterTexture.mainTexture = (Texture)Resources.Load(characterInfo.characterData.workName);
				characterTexture.shader = shaderBlack;
				characterTexture.MarkAsChanged();
			}
			else
			{
				characterSprite.spriteName = characterInfo.characterData.workName;
			}}
		// A maxEnergy of 0 hides the energy label; otherwise it reads current/max, e.g. "3/5".
		if(characterInfo.characterData.maxEnergy != 0){
		    energyLabel.gameObject.SetActive(true);
		    energyLabel.text = characterInfo.currentEnergy + "/" + characterInfo.characterData.maxEnergy.ToString();	
		}
		else{
		    energyLabel.gameObject.SetActive(false); 
		}

		// Without all three bonus labels the card skips the bonus and button update, and only
		// hides its background when updateBackground is set.
		if (bonusTime!=null && bonusMove!=null && bonusMegaJump!=null)
		{
			UpdateAdditionalDescription(characterInfo);
		}
		else
		{
			if (updateBackground)
				ActivateBackground(false);
		}
	}

	private void TurnOnAnimatedView(bool turnOn)
	{
		if (playerAnimatedGo!=null)
			playerAnimatedGo.SetActive(turnOn);

		if (usingTexture)
			characterTexture.gameObject.SetActive(!turnOn);
		else
			characterSprite.gameObject.SetActive(!turnOn);
	}

	/// <summary>
	/// Shows the bonus panel when any of the three bonuses is nonzero, with one row per nonzero
	/// bonus written as "+N " plus a localized unit; e.g. bonusTime 10 gives "+10 " and the seconds
	/// text. It then sets up the action button.
	/// </summary>
	public void UpdateAdditionalDescription(PlayerCharacter characterInfo)
	{


		if (characterInfo.characterData.bonusMegaJump != 0 || characterInfo.characterData.bonusTime != 0 || characterInfo.characterData.bonusMoves != 0)
		{
			descriptionPanel.SetActive(true);
			if (characterInfo.characterData.bonusTime != 0)
			{
				bonusTime.gameObject.SetActive(true);
				bonusTime.text = "+"+characterInfo.characterData.bonusTime.ToString() + " "+ Localization.Get("lbl_unlock_sec");
			}
			else
			{
				bonusTime.gameObject.SetActive(false);
			}
			if (characterInfo.characterData.bonusMoves != 0)
			{
				bonusMove.gameObject.SetActive(true);
				bonusMove.text = "+"+characterInfo.characterData.bonusMoves.ToString() + " "+ Localization.Get("lbl_unlock_move");
			}
			else
			{
				bonusMove.gameObject.SetActive(false);
			}

			if (characterInfo.characterData.bonusMegaJump != 0)
			{
				bonusMegaJump.gameObject.SetActive(true);
				bonusMegaJump.text = "+"+characterInfo.characterData.bonusMegaJump.ToString() + " "+ Localization.Get("lbl_unlock_mega_jump");
			}
			else
			{
				bonusMegaJump.gameObject.SetActive(false);
			}

			// Runs after rows were toggled so the table lays them out again.
			bonusTable.Reposition();
		}
		else
		{
			descriptionPanel.SetActive(false);
			bonusTime.gameObject.SetActive(false);
			bonusMove.gameObject.SetActive(false);
			bonusMegaJump.gameObject.SetActive(false);
		}


		// Button states are tested in order. The current character shows the active badge. A
		// character locked by level (level not passed, not bought, levelAvailable not 1) shows its
		// unlock level. A bought one shows the blue choose button, and isFree 1 shows the green
		// buy button without a price. Anything else shows the green buy button with the SKU price
		// and the tilting badge. Only the first two states disable the collider.
		if (characterInfo.characterData == PlayersController.Instance.CurrentCharacter.characterData)
		{
			
			buttonLabel.gameObject.SetActive(false);
			buttonBackgroundSprite.gameObject.SetActive(true);
			buttonActiveSprite.gameObject.SetActive(true);
			buuttonActiveLabel.gameObject.SetActive(true);
            buuttonActiveLabel.text =  Localization.Get("lbl_playerselected_active");
			buttonSprite.gameObject.SetActive(false);
			bonusBuySprite.gameObject.SetActive(false);
			priceCharacter.gameObject.SetActive(false);
			ActivateBackground(true);
			buttonCollider.enabled = false;
		}
		else if (!LevelStateManager.Instance.IsLevelPassed(characterInfo.characterData.levelAvailable) && characterInfo.isBouth != 1 && characterInfo.characterData.levelAvailable != 1)
		{
			buttonLabel.gameObject.SetActive(true);
			buttonLabel.text = string.Format(Localization.Get("lbl_playerselected_level_unlock"), characterInfo.characterData.levelAvailable);
			
			buttonBackgroundSprite.gameObject.SetActive(true);
			buttonActiveSprite.gameObject.SetActive(false);
			buuttonActiveLabel.gameObject.SetActive(false);
			buttonSprite.gameObject.SetActive(false);
			bonusBuySprite.gameObject.SetActive(false);
			priceCharacter.gameObject.SetActive(false);
			ActivateBackground(false);
			buttonCollider.enabled = false;

		}
		else if (characterInfo.isBouth == 1)
		{
			buttonLabel.gameObject.SetActive(true);
			buttonLabel.text = Localization.Get("btn_playerselected_choose");
			buttonSprite.spriteName = "button_big_blue";
			uiButton.normalSprite = "button_big_blue";
			buttonSprite.gameObject.SetActive(true);
			
			buttonBackgroundSprite.gameObject.SetActive(false);
			buttonActiveSprite.gameObject.SetActive(false);
			buuttonActiveLabel.gameObject.SetActive(false);
			bonusBuySprite.gameObject.SetActive(false);
			priceCharacter.gameObject.SetActive(false);
			ActivateBackground(false);

			buttonCollider.enabled = true;
		}

		else if (characterInfo.characterData.isFree == 1)
		{
			buttonLabel.gameObject.SetActive(true);
			buttonLabel.text =  Localization.Get("btn_buy_playerselected_popup");
			buttonSprite.spriteName = "button_big_green";
			uiButton.normalSprite = "button_big_green";
			buttonSprite.gameObject.SetActive(true);
			
			buttonBackgroundSprite.gameObject.SetActive(false);
			buttonActiveSprite.gameObject.SetActive(false);
			buuttonActiveLabel.gameObject.SetActive(false);
			priceCharacter.gameObject.SetActive(false);
			bonusBuySprite.gameObject.SetActive(false);
			ActivateBackground(false);
			buttonCollider.enabled = true;
		}
		else
		{
			buttonLabel.gameObject.SetActive(true);
            buttonLabel.text = Localization.Get("btn_buy_playerselected_popup");
			buttonSprite.spriteName = "button_big_green";
			uiButton.normalSprite = "button_big_green";
			priceCharacter.gameObject.SetActive(true);
			buttonSprite.gameObject.SetActive(true);
			
			buttonBackgroundSprite.gameObject.SetActive(false);
			buttonActiveSprite.gameObject.SetActive(false);
			buuttonActiveLabel.gameObject.SetActive(false);
			priceCharacter.text = ShopManager.Instance.GetPriceBySku(characterInfo.characterData.sku);
			bonusBuySprite.gameObject.SetActive(true);
			ActivateBackground(false);
			buttonCollider.enabled = true;
		}
	}

	/// <summary>
	/// SetActive is called only when the state differs, since CalculateScale calls this on every
	/// pass.
	/// </summary>
	public void ActivateBackground(bool activate = false)
	{
		if (characterBackground.gameObject.activeSelf != activate)
		{
			characterBackground.gameObject.SetActive(activate);
		}
	}


	public void ActivateTitle(bool activate = false)
	{
	}
	/// <summary>
	/// Outside the shop view the callback fires at once; in the shop view it fires only for a
	/// passed level with isBouth 0, so at most once per click. The else branch is reached when the
	/// level is not passed or isBouth is not 0. There a bought character other than the current one
	/// becomes current, and anything else only logs in debug mode.
	/// </summary>
	public void OnClick()
	{
		if (playerCharacter == null)
			return;
		
		if (this.onClick != null && MainViewManager.Instance.GetCurrentView() != MainViewManager.Instance.shopView)
		{
			this.onClick (playerCharacter, withPurchasePopup);


		}
		if (LevelStateManager.Instance.IsLevelPassed(playerCharacter.characterData.levelAvailable) && playerCharacter.isBouth == 0)
		{
			if (this.onClick != null && MainViewManager.Instance.GetCurrentView() == MainViewManager.Instance.shopView)
			{
				this.onClick (playerCharacter, withPurchasePopup);
			}
		}
		else
		{
			if (playerCharacter.isBouth == 1  && playerCharacter != PlayersController.Instance.CurrentCharacter)
			{
				if (LevelStateManager.Instance.IsLevelPassed (playerCharacter.characterData.levelAvailable) 
					|| playerCharacter.available
					|| playerCharacter.isBouth == 1)
				{
					if (GameSettings.debugMode)
						Debug.LogWarning("Player chose");
					
					PlayersController.Instance.CurrentCharacter = playerCharacter;
				}

			}
			else
			{
				if (GameSettings.debugMode)
					Debug.LogWarning("Player lock");
			}
		}
	}
	
	/// <summary>
	/// Matches energyChangedEvent's int signature; the value is ignored and the label rereads
	/// playerCharacter.
	/// </summary>
	private void UpdateEnergyLabel(int i)
	{
        UpdateEnergyLabel();
	}
	
	private void UpdateEnergyLabel()
	{
		if(playerCharacter.characterData.maxEnergy != 0){
		    energyLabel.text = playerCharacter.currentEnergy + "/" + playerCharacter.characterData.maxEnergy.ToString();	
		}
		else{
		    energyLabel.gameObject.SetActive(false); 
		}
	}

	/// <summary>
	/// Corners are re-cached when the application resumes.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (!pause)
			RecalculateCornerInScrollView ();
	}

	void LateUpdate()
	{
		if (withScale)
			CalculateScale ();


		UpdateBuySpriteRotate ();
	}

	
	private void RecalculateCornerInScrollView()
	{
		if (mScrollView == null)
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

		if (mScrollView == null)
			return;
		
		corners = mScrollView.panel.worldCorners;
	}


	/// <summary>
	/// Example: at distance 0.05, addScale = 0.2 * (1 - 0.05/0.2) = 0.15 and addAlpha = 0.75,
	/// giving a scale of about 1.15 with the background on. At 0.2 or more both stay 0, so the
	/// scale is 1, the background is off and title and background are fully transparent. Both are
	/// zeroed at the end so each pass starts fresh.
	/// </summary>
	private void CalculateScale(bool checkKoef = true)
	{
		if (!withCalculateScale)
			return;

		if (mScrollView == null)
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		
		if (mScrollView == null)
			return;
		
		if (corners == null)
			corners = mScrollView.panel.worldCorners;
		if (corners == null)
			return;

		currentKoef = ((corners [2] + corners [0]) * 0.5f - transform.position).magnitude;

		// With checkKoef true, the form LateUpdate uses, an exactly equal distance skips the pass.
		if (currentKoef == prevKoef && checkKoef) // for unessesary skip
			return;

		prevKoef = currentKoef;
		
		if (GameSettings.debugMode)
			Debug.Log("currentKoef: "+ currentKoef);
		
		if (currentKoef < startDistance)
		{
			addScale = deltaScale * (1 - currentKoef / startDistance);
			addAlpha = 1f * (1 - currentKoef / startDistance);
		}
		
		
		if (addScale == 0)
		{
			scaleObject.localScale = Vector3.one;
			ActivateBackground(false);

		}
		else
		{
			scaleObject.localScale = Vector3.one *( 1 +animationCurveScale.Evaluate(addScale));
			if (GameSettings.debugMode)
				Debug.Log("Addscale: "+ addScale + " Evaluate:" + animationCurveScale.Evaluate(addScale));
			if (GameSettings.debugMode)
				Debug.Log(scaleObject.localScale.x);
			ActivateBackground(true);
		}
		
		if (addAlpha == 0)
		{
			characterBackground.alpha = 0f;
			titleLabel.alpha = 0f;
	
		}
		else
		{
			characterBackground.alpha = animationCurve.Evaluate(addAlpha);
			titleLabel.alpha = animationCurve.Evaluate(addAlpha);
		}
			
		addScale = 0;
		addAlpha = 0;
	}
	

	/// <summary>
	/// Flips the description panel: it shrinks to zero width in 0.15 s, ScaledToZero swaps faces,
	/// and then it grows back. rotating blocks new flips until ScaledToOneBack, and unfocused cards
	/// ignore the click.
	/// </summary>
	public void OnNextInfoClick()
	{
		if (rotating || !IsFocussed)
			return;
		rotating = true;
        MusicController.Instance.ButtonSoundPlay();

		TweenScale tweenScale = TweenScale.Begin (playerDescription, .15f, new Vector3(0, 1, 0));
        tweenScale.method = UITweener.Method.EaseIn;

		tweenScale.SetOnFinished (ScaledToZero); 
	}

	private void ScaledToZero()
	{
		// Passing whether the energy face is shown toggles the faces: with energy and description1
		// visible, description2 appears, and the other way round.
		SwitchDescription (energyDesc.activeSelf);


		TweenScale tweenScale = TweenScale.Begin (playerDescription, .15f, new Vector3(1, 1, 1));
		tweenScale.method = UITweener.Method.EaseOut;
		// TweenScale.Begin can hand back the same tween component, so the shrink callback is
		// removed to stop it firing again after growing.
		tweenScale.RemoveOnFinished (new EventDelegate(ScaledToZero));
		tweenScale.SetOnFinished (ScaledToOneBack);
	}

	void ScaledToOneBack()
	{
		rotating = false;
	}

	/// <summary>
	/// true shows description2 and hides energyDesc and description1, and false does the reverse;
	/// nothing happens if any of them is missing.
	/// </summary>
	void SwitchDescription(bool description)
	{
		if (energyDesc == null || description1==null || description2 ==null)
			return;
		energyDesc.SetActive(!description);
		description1.SetActive(!description);
		description2.SetActive(description);
	}

	/// <summary>
	/// Forwards a tap to onTapItem when both it and a character are set.
	/// </summary>
	public void OnClickItemCenter()
	{
		if (playerCharacter != null && onTapItem!=null)
			onTapItem (playerCharacter);
	}

	private void Test()
	{
		UseForTest = false;
	}

	IEnumerator StartChangeColor ()
	{
		startColor = baseColor;
		colorDecrement = 0f;
		characterTexture.drawCall.dynamicMaterial.SetInt("_OwnColor", 0);

		yield return new WaitForSeconds (waitAfterGo);
		while (startColor.x < 1f)
		{
			yield return null;
			startColor = new Vector3(Mathf.Clamp01(startColor.x + speedToColorWhite), Mathf.Clamp01(startColor.y + speedToColorWhite), Mathf.Clamp01(startColor.z + speedToColorWhite));
			characterTexture.drawCall.dynamicMaterial.SetVector("_NewColor", startColor);
		}

		characterTexture.drawCall.dynamicMaterial.SetInt("_OwnColor", 1);

		while (colorDecrement < 1f)
		{
			yield return null;
			colorDecrement += speedToColorNative;
			characterTexture.drawCall.dynamicMaterial.SetFloat("_OwnKoef", colorDecrement);
		}

		yield return new WaitForSeconds (waitAfterScale);
		koefScale = 1f;
		while (koefScale < toScale)
		{
			yield return null;
			koefScale += speedScaleUp;
			characterTexture.transform.localScale = Vector3.one * koefScale;
		}

		while (koefScale > 1f)
		{
			yield return null;
			koefScale -= speedScaleDown;
			characterTexture.transform.localScale = Vector3.one * koefScale;
		}
	}

	/// <summary>
	/// Tilts the buy badge by how the scroll view moved since the stored sample, only while the
	/// badge is active. When still, the tilt steps 2 toward 0 and the method returns, e.g. 10
	/// becomes 8. A negative move adds 2, plus 2 more first if the tilt was negative, clamped to
	/// -30..30, e.g. -10 becomes -6. A positive move mirrors this downward.
	/// </summary>
	private void UpdateBuySpriteRotate()
	{
		if (bonusBuySprite == null)
			return;
		
		if (!bonusBuySprite.gameObject.activeSelf)
			return;

		if (previousPositionX != float.MinValue)
		{
			if (Mathf.Abs (previousPositionX - mScrollView.MTrans.transform.position.x) < betweenTwoPosition)
			{
				if (buySpriteTilt < 0)
				{
					buySpriteTilt = Mathf.Clamp (buySpriteTilt + 2, -99, 0);
					bonusBuySprite.transform.localRotation = Quaternion.Euler (0, 0, bonusBuySprite.transform.localRotation.z + Mathf.Clamp (buySpriteTilt, -30, 30));
					return;
				}
				else if (buySpriteTilt > 0)
				{
					buySpriteTilt = Mathf.Clamp (buySpriteTilt - 2, 0, 99);
					bonusBuySprite.transform.localRotation = Quaternion.Euler (0, 0, bonusBuySprite.transform.localRotation.z + Mathf.Clamp (buySpriteTilt, -30, 30));
					return;
				}
				else if (buySpriteTilt == 0)
					return;
			
			}
		}



		if (previousPositionX != float.MinValue)
		{
			if ((int)((mScrollView.MTrans.transform.position.x - previousPositionX) * koefForMove ) < 0)
			{
				
				if (buySpriteTilt < 0)
				{
					
					buySpriteTilt += 2;
				}
				buySpriteTilt = Mathf.Clamp (buySpriteTilt + 2, -30, 30);
				bonusBuySprite.transform.localRotation = Quaternion.Euler (0, 0, bonusBuySprite.transform.localRotation.z + Mathf.Clamp (buySpriteTilt, -30, 30));

			}
		}


		if (previousPositionX != float.MinValue)
		{
			if ((int)((mScrollView.MTrans.transform.position.x - previousPositionX) * koefForMove) > 0)
			{
				

				if (buySpriteTilt > 0)
				{

					buySpriteTilt -= 2;
				}
				buySpriteTilt = Mathf.Clamp (buySpriteTilt - 2, -30, 30);
				bonusBuySprite.transform.localRotation = Quaternion.Euler (0, 0, bonusBuySprite.transform.localRotation.z + Mathf.Clamp (buySpriteTilt, -30, 30));
			}
		}
		// Reached only when the scroll view was not judged still, so still frames keep the older
		// sample.
		previousPositionX = mScrollView.MTrans.transform.position.x;
	}

	/// <summary>
	/// Clears the badge's local and world rotation, but only when the badge is active at Start.
	/// </summary>
	private void ResetRotationForBuySprite()
	{
		if (bonusBuySprite == null)
			return;

		if (!bonusBuySprite.gameObject.activeSelf)
			return;
		bonusBuySprite.transform.localRotation = Quaternion.Euler (0, 0, 0);
		bonusBuySprite.transform.rotation = Quaternion.Euler (0, 0, 0);
	}
}
