/*
 * Presents a newly unlocked character. UnlockCharacterView stores the character and a close
 * callback, fills the title and sprite, and starts a shader colour animation; the button passes
 * the character back to the callback and returns to the level map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterUnlockView : BaseView
{
	public delegate void CallbackHandler(PlayerCharacter playerCharacter);
	
    private CallbackHandler close;
    public virtual CallbackHandler onClose {
        get { return close;}
        set { close = value;}
    }

    public AudioSource unlockEffect;
	
	private PlayerCharacter targetCharacter;
	
	public UISprite characterSprite;
	public UILabel characterTitle;
	
	public Material playerMaterial;
	
	public bool useScaleEffect;
	
	private Vector3 baseColor = new Vector3(0.07f, 0.29f, 0.38f);
	
	private Vector3 startColor;
	
	private float waitAfterGo = 0.3f;
	
	private float speedToColorWhite = 0.15f;
	
	private float colorDecrement;
	private float speedToColorNative = 0.1f;
	
	/// <summary>
	/// Maps each character work name to the name sent with the share story; OnShareButtonClick
	/// throws KeyNotFoundException for a work name not listed here.
	/// </summary>
	private Dictionary<string, string> englishNames = new Dictionary<string, string>()
	{
		{"Characte_1", "Goku"},
		{"Characte_2", "Mira"},
		{"Characte_3", "Paggi"},
		{"Characte_4", "Samur"},
		{"Characte_5", "Mona"},
		{"Characte_6", "Brom"},
	};

    protected override void OnEnable()
    {
        base.OnEnable();
        unlockEffect.PlayEffect(true);
    }
	
	public void UnlockCharacterView(PlayerCharacter plChar, CallbackHandler close)
	{
	    // A null character returns early, so the previous target and callback stay in place.
	    if (plChar == null)
	    {
	        return;
	    }
        onClose = close;
        targetCharacter = plChar;
		UpdateCharacterInfo(plChar);
	}
	
	public void OnGreateButtonClick()
	{
	    if (onClose != null)
	    {
            onClose(targetCharacter);
	    }
        MainViewManager.Instance.OnLevelsViewEvent();
	}
	
	private void UpdateCharacterInfo(PlayerCharacter plChar)
	{
		characterTitle.text = Localization.Get("const_" + plChar.characterData.workName);
		characterSprite.spriteName = plChar.characterData.workName;
		
		StartCoroutine(StartChangeColor());
	}
	
	/// <summary>
	/// After 3 s the shader switches to _OwnColor 0 and, after 0.3 s more, each channel of the tint
	/// climbs 0.15 per frame, clamped at 1, until red reaches 1: red goes 0.07, 0.22 … 0.97, 1.0,
	/// so seven frames. Then _OwnColor 1 is set and _OwnKoef rises by 0.1 per frame to about 1.
	/// </summary>
	private IEnumerator StartChangeColor()
	{
		yield return new WaitForSeconds(3f);
		
		startColor = baseColor;
		colorDecrement = 0;
		
		characterSprite.drawCall.dynamicMaterial.SetInt("_OwnColor", 0);
		
		yield return new WaitForSeconds(waitAfterGo);

        while (startColor.x < 1f)
		{
		    yield return null;
            startColor = new Vector3(Mathf.Clamp01(startColor.x + speedToColorWhite), Mathf.Clamp01(startColor.y + speedToColorWhite), Mathf.Clamp01(startColor.z + speedToColorWhite));
			
			characterSprite.drawCall.dynamicMaterial.SetVector("_NewColor", startColor);
		}
		
		characterSprite.drawCall.dynamicMaterial.SetInt("_OwnColor", 1);
		
		while( colorDecrement < 1)
		{
			yield return null;
			
			colorDecrement += speedToColorNative;
			characterSprite.drawCall.dynamicMaterial.SetFloat("_OwnKoef", colorDecrement);
		}
	}
	
	public void OnShareButtonClick()
	{
        FacebookController.Instance.ShareCharacterStory(englishNames[targetCharacter.characterData.workName]);
	}

}
