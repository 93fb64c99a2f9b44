/*
 * Shows one player character in a Popup-derived window. UpdatePopup stores the character and the
 * buy callback, fills the title, price, energy and bonus labels, and sets the button text and
 * sprite from isBouth. When useShaderEffect is set, it also starts a coroutine that flashes the
 * portrait to white, blends it back toward its own colours through shader values and pulses its
 * scale. The main button either makes the character current or hands it to the callback. While
 * enabled, the popup listens for "ClosePopupManual"; on disable it can grant a free character.
 */
using UnityEngine;
using System.Collections;

public class PlayerSelectPopup : Popup {

	public UITexture playerTexture;
	public Material playerMaterial;

	public UILabel titleLabel;
	public UILabel energyLabel;
	public UILabel timeLabel;
	public UILabel moveOneLabel;
	public UILabel moveSecondLabel;
	public UILabel priceLabel;
	public GameObject descriptionPanel;
	
	private PlayerCharacter character;

	public UITable bonusTable;
	public UISprite buttonSprite;
	public UILabel buttonLabel;

	/// <summary>
	/// The stored handler receives the character, and this popup always passes true for withPopup.
	/// </summary>
	public delegate void CallbackHandler(PlayerCharacter character, bool withPopup);
	
	private CallbackHandler click;

	/// <summary>
	/// Starting RGB of the flash; it is raised each frame and sent to the shader as _NewColor.
	/// </summary>
	private Vector3 baseColor = new Vector3(0.07f, 0.29f, 0.38f);
	private Vector3 startColor;

	private float waitAfterGo = 0.3f;

	/// <summary>
	/// Added to every channel per frame, with a clamp to 1; red goes from 0.07 to 1 in seven frames
	/// (0.07 + 7 × 0.15 = 1.12, clamped).
	/// </summary>
	private float speedToColorWhite = 0.15f;
	/// <summary>
	/// Step for _OwnKoef, which goes from 0 to 1 in about ten frames.
	/// </summary>
	private float speedToColorNative = 0.1f;

	private float colorDecrement;

	private float koefScale = 1.0f;

	private float waitAfterScale = 0.2f;
	/// <summary>
	/// The portrait grows from scale 1 to 1.2 in steps of 0.02, about ten frames, then shrinks back
	/// at the same rate.
	/// </summary>
	private float toScale = 1.2f;
	private float speedScaleUp = 0.02f;
	private float speedScaleDown = 0.02f;

	public bool useShaderEffect;
	public Shader shaderColored;

	/// <summary>
	/// Inspector toggle: setting it true runs the colour animation once from Update, and the flag
	/// then clears itself.
	/// </summary>
	public bool UseForTest;
	public Shader shaderBlack;



	public virtual CallbackHandler onClick
	{
		
		get { return click; }
		
		set { click = value; }
		
	}

	
	public void UpdatePopup(PlayerCharacter characterInfo, CallbackHandler clickBuy){
	
		onClick = clickBuy;
		character = characterInfo;
	
		if(useShaderEffect)
			playerTexture.shader = shaderBlack;

		// workName is both the Resources path of the portrait texture and the suffix of the
		// "const_" title key.
		ActivateUnlockAnimation(characterInfo.characterData.workName);
	
		titleLabel.text = Localization.Get("const_" + characterInfo.characterData.workName);
	
		priceLabel.text = characterInfo.price;
	
		// A max energy of 0 hides the label; any other value reads as full, e.g. 5 gives "5/5".
		if(characterInfo.characterData.maxEnergy != 0){
			energyLabel.gameObject.SetActive(true);
			energyLabel.text = characterInfo.characterData.maxEnergy.ToString()+"/"+characterInfo.characterData.maxEnergy.ToString();
		}
		else{
			energyLabel.gameObject.SetActive(false);
		}

	
		// The panel appears only if at least one bonus is non-zero, and inside it each label
		// appears only for its own non-zero bonus, as "+value" plus a localized unit.
		if(characterInfo.characterData.bonusMegaJump != 0 || characterInfo.characterData.bonusTime != 0 || characterInfo.characterData.bonusMoves != 0){
		
			descriptionPanel.SetActive(true);
		
			if(characterInfo.characterData.bonusTime != 0){
				timeLabel.gameObject.SetActive(true);
				timeLabel.text = "+"+characterInfo.characterData.bonusTime.ToString()+" "+Localization.Get("lbl_unlock_sec");
			}else{
				timeLabel.gameObject.SetActive(false);
			}
		
			if(characterInfo.characterData.bonusMoves != 0){
				moveOneLabel.gameObject.SetActive(true);
				moveOneLabel.text = "+"+characterInfo.characterData.bonusMoves.ToString()+" "+Localization.Get("lbl_unlock_move");
			}else{
				moveOneLabel.gameObject.SetActive(false);
			}
		
		
			if(characterInfo.characterData.bonusMegaJump != 0){
				moveSecondLabel.gameObject.SetActive(true);
				moveSecondLabel.text = "+"+characterInfo.characterData.bonusMegaJump.ToString()+" "+Localization.Get("lbl_unlock_mega_jump");
			}else{
				moveSecondLabel.gameObject.SetActive(false);
			}
		
		}
		else{
			descriptionPanel.SetActive(false);
		}
		
		
		// With isBouth at 1 the button becomes a blue choose button and the price is hidden; any
		// other value gives a green buy button with the price shown.
		if(character.isBouth == 1){
		
			buttonLabel.text = Localization.Get("btn_playerselected_choose");
			buttonSprite.spriteName = "button_big_blue";
		
			priceLabel.gameObject.SetActive(false);
		}
		else{
		
			buttonLabel.text = Localization.Get("btn_buy_playerselected_popup");
			buttonSprite.spriteName = "button_big_green";
		
			priceLabel.gameObject.SetActive(true);
		}
	
		// Re-lays out the table after labels were shown or hidden.
		bonusTable.Reposition();
	
	
			
	
	}
	
	
	public void OnClosePopup(){
		if(onCancel != null)
			onCancel();
	}
	
	
	public void OnBuyCharecter(){
		// Nothing happens until UpdatePopup has set a character.
		if(character == null)
			return;
		
		if(character.isBouth == 1){
			PlayersController.Instance.CurrentCharacter = character;
			PopupStack.Instance.ClosePopup();
		}
		else{
			if(onClick != null)
				onClick(character, true);
		}
		
	}



	private void ActivateUnlockAnimation(string textur){

		playerTexture.mainTexture = (Texture)Resources.Load(textur);
		playerTexture.MarkAsChanged();
	
		if(useShaderEffect){
		
			playerTexture.material = playerMaterial;
		
			
			StartCoroutine(StartChangeColor());
		}
	}

	public void Update(){
	
		if(UseForTest)
			Test();
	}
	private void Test(){
		UseForTest = false;
	
		StartCoroutine(StartChangeColor());
	}

	/// <summary>
	/// The animation runs in strict order: a 0.5 s wait, _OwnColor set to 0, a ramp to white,
	/// _OwnColor set to 1 with _OwnKoef ramped to 1, then a scale up and back down. The fields are
	/// reset at the start so it can run again.
	/// </summary>
	private IEnumerator StartChangeColor(){

		yield return new WaitForSeconds(0.5f);
	
		startColor = baseColor;
		colorDecrement = 0;
	
	
		playerTexture.drawCall.dynamicMaterial.SetInt("_OwnColor", 0);
	
		yield return new WaitForSeconds(waitAfterGo);
	
		while(startColor.x < 1f){
		
			yield return null;
		
			startColor = new Vector3(Mathf.Clamp01(startColor.x + speedToColorWhite),Mathf.Clamp01(startColor.y + speedToColorWhite),Mathf.Clamp01(startColor.z + speedToColorWhite));

			playerTexture.drawCall.dynamicMaterial.SetVector("_NewColor", startColor);
		
		}
	
	
		playerTexture.drawCall.dynamicMaterial.SetInt("_OwnColor", 1);
	
		while(colorDecrement < 1f){
		
			yield return null;
		
			colorDecrement += speedToColorNative;
		
			playerTexture.drawCall.dynamicMaterial.SetFloat("_OwnKoef", colorDecrement);
		}

	
		yield return new WaitForSeconds(waitAfterScale);
	
		koefScale = 1f;
	
		while(koefScale < toScale){
		
			yield return null;
			koefScale += speedScaleUp;
			playerTexture.transform.localScale = Vector3.one * koefScale;
		}
	
		while(koefScale > 1f){
		
			yield return null;
			koefScale -= speedScaleDown;
			playerTexture.transform.localScale = Vector3.one * koefScale;
		}
	
	
	
	
	
	}



	public void OnCloseEvent(){
		// Closes only when this popup is on top of the stack, so the broadcast does not close a
		// different popup.
		if(PopupStack.CurrentPopup == gameObject){
			PopupStack.Instance.ClosePopup();
		}
	}
	
	void OnEnable(){
		Messenger.AddListener("ClosePopupManual", OnCloseEvent);
	}
	
	void OnDisable(){
		Messenger.RemoveListener("ClosePopupManual", OnCloseEvent);

		// Runs on every disable, whatever closed the popup: a character with isFree at 1 whose
		// levelAvailable level is passed is granted through BoughtFree.
		if(character != null && character.characterData.isFree == 1 && LevelStateManager.Instance.IsLevelPassed(character.characterData.levelAvailable)){
			PlayersController.Instance.BoughtFree(character);
		}
	
	}

}
