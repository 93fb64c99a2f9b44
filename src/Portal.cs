/*
 * Portals register in a static list while enabled, so static methods can open or close all of them
 * together. Entering a portal, when neither its column nor its row can burn, plays sound and
 * scores it. It then opens every portal, plays the open effect once, and may send a copy to the
 * HUD; leaving a portal removes it immediately. OpenPortals and VerifyView swap each portal
 * between its open and close animations only when its state differs. playEffect records that an
 * effect has already played.
 */
using UnityEngine;
using System.Collections.Generic;

public class Portal : BaseObject {
	
	public	GameObject	openAnim;
	public	GameObject	closeAnim;
	/// <summary>
	/// One list shared by all instances, kept in step with OnEnable and OnDisable.
	/// </summary>
	public	static	List<Portal> portals = new List<Portal>();
	
	public	ParticleSystem	ringsParticle;
	
	public	AudioSource	openEffect;
	
	public	bool	playEffect = false;
	
	public override BaseObject.ObjectDirection Direction {
		get { return base.Direction; }
		set { }
	}	

	protected override void OnEnable ()
	{
		portals.Add(this);
		base.OnEnable ();
	}
	
	protected override void OnDisable ()
	{
		portals.Remove(this);
		base.OnDisable ();
	}

	protected override void OnPlayerEnterTile ()
	{
		// When this tile's column or row can burn, all portal handling is skipped.
		if(Board.Instance.CanBurnColumn(GetTile().X) || Board.Instance.CanBurnRow(GetTile().Y))
		{
			return;
		}
		SoundExtensions.PlayEffect(effect, true);
		
		if(!GameController.Instance.IsLoadingLevel)
		{
			GameController.Instance.CountObjectToScore(this);
		}
			
		OpenPortals(true);
		if (!playEffect) {
			PlayEffect(true);
		}
		
		if (!GameController.Instance.AchievedGoalOfObjectIfPresent(GetTypeName(), 1)) {
			GameObject go = NGUITools.AddChild(gameObject.transform.parent.gameObject, this.gameObject);
			go.GetComponent<BaseObject>().TransferObjectWithEffectToHUD(0.6f);
		}
	}
	
	protected override void OnPlayerExitTile ()
	{
		RemoveSelfImmediately();
	}

	public static void VerifyView () {
		// Portals count as open when the player's tile holds a portal. A null Player.Instance
		// means closed.
		bool unlocked = Player.Instance != null && Player.Instance.GetTile().HasObject(Portal.Filter);
		
		foreach (var item in portals) {
			// Portals already in the wanted state are skipped, so animations replay only on a
			// change.
			if (item.openAnim.activeSelf == unlocked) {
				continue;
			}
			
			if (unlocked) {
				UI2DSpriteAnimation uis = item.openAnim.GetComponent<UI2DSpriteAnimation>();
				if (uis != null) {
					uis.Play();
				}
			}
			item.openAnim.SetActive(unlocked);
			
			if (!unlocked) {
				UI2DSpriteAnimation uis = item.closeAnim.GetComponent<UI2DSpriteAnimation>();
				if (uis != null) {
					uis.Play();
				}				
			}
			
			item.closeAnim.SetActive(!unlocked);
		}
	}
	
	public static void OpenPortals(bool isOpening) {
		foreach (var item in portals) {
			if (item.openAnim.activeSelf == isOpening) {
				continue;
			}
			
			// Unlike VerifyView, this also toggles the rings particle.
			item.ringsParticle.gameObject.SetActive(isOpening);
					
			if (isOpening) {
				UI2DSpriteAnimation uis = item.openAnim.GetComponent<UI2DSpriteAnimation>();
				if (uis != null) {
					uis.Play();
				}
			}
			item.openAnim.SetActive(isOpening);
			
			if (!isOpening) {
				UI2DSpriteAnimation uis = item.closeAnim.GetComponent<UI2DSpriteAnimation>();
				if (uis != null) {
					uis.Play();
				}				
				// Closing the portal under the player runs its exit handling, which removes it
				// immediately.
				if (Player.Instance.GetTile() == item.GetTile()) {
					item.OnPlayerExitTile();
				}
			}
			
			item.closeAnim.SetActive(!isOpening);
		}
	}
	
	/// <summary>
	/// Closes only this portal, through the same close path as OpenPortals(false).
	/// </summary>
	public	void	ClosePortal() {
		openAnim.SetActive(false);
		
		UI2DSpriteAnimation uis = closeAnim.GetComponent<UI2DSpriteAnimation>();
		if (uis != null) {
			uis.Play();
		}	
		
		if (Player.Instance.GetTile() == GetTile()) {
			OnPlayerExitTile();
		}
		
		closeAnim.SetActive(true);
	}
	
	/// <summary>
	/// Opening always plays the open sound. Closing plays the destroy effect only if no effect has
	/// played yet or exitOther is set. playEffect ends up true in every case, so after an open, a
	/// later PlayEffect(false) is silent unless exitOther is passed.
	/// </summary>
	public	void	PlayEffect(bool open, bool exitOther = false) {
		if (open) {
			SoundExtensions.PlayEffect(openEffect, true);
		}
		else if (!playEffect || exitOther) {
			ObjectManager.Instance.PlayDestroyEffect(GetTypeName());
		}
		playEffect = true;
		
	}
	
	public static bool Filter(BaseObject obj) {
		return obj is Portal;
	}
	
	public	override string GetTypeName() {
		return "Portal";
	}
	
	public override void UseObjectAchievement () 
	{
		AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.ENTERS_TO_PORTALS, 1);
	}
    public override string Action()
    {
        return Localization.Get("lbl_action_portal");
    }
}
