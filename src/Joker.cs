/*
 * An object the player stands on. On entering it plays its effect, shows the ring, and counts
 * toward the score unless a level is loading. If the level has a Joker goal, a copy flies to the
 * HUD when the goal check returns false. Otherwise the board's JokerDeadLock check can end the
 * game as Blocked. While enabled it listens to the player-moving callback to hide the ring, and on
 * exit it sets its tile back to FREE.
 */
using UnityEngine;
using System.Collections.Generic;

public class Joker : BaseObject {
	
	public override BaseObject.ObjectDirection Direction {
		get { return base.Direction; }
		set { }
	}
	
	public	GameObject	ringParticle;
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		// The subscription is added on enable and removed on disable, so only enabled jokers
		// receive the callback.
		Player.PlayerMovingCallback += OnPlayerMoveOut;
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable ();
		Player.PlayerMovingCallback -= OnPlayerMoveOut;
	}

	protected override void OnPlayerEnterTile ()
	{
		SoundExtensions.PlayEffect(effect, true);
		
		if (ringParticle != null) {
			ringParticle.SetActive(true);
		}
		
		if(!GameController.Instance.IsLoadingLevel)
		{
			GameController.Instance.CountObjectToScore(this);
		}
		
		if (GameController.Instance.IsGoalsObjPresent(GetTypeName())) { 
			if (!GameController.Instance.AchievedGoalOfObjectIfPresent(GetTypeName(), 1)) {
				GameObject go = NGUITools.AddChild(gameObject.transform.parent.gameObject, this.gameObject);
				go.GetComponent<BaseObject>().TransferObjectWithEffectToHUD(0.6f);
			}
		} else {
			// This is a fresh, empty list that is passed to JokerDeadLock.
			List<Joker> jokersList = new List<Joker>();
			
			if (Board.Instance.JokerDeadLock(GetTile(), jokersList))
			{
				GameController.Instance.GameOver(FailType.Blocked);
			}
		}
	}
	
	void OnPlayerMoveOut() {
		// The ring is hidden only when the player is still on this tile as the callback fires,
		// that is, when leaving from here.
		if (Player.Instance != null && Player.Instance.GetTile() == GetTile()) {
			if (ringParticle != null) {
				ringParticle.SetActive(false);
			}
		}
	}
	
	protected override void OnPlayerExitTile ()
	{
		OnPlayerMoveOut();
		currentTile.State = TileState.FREE;
	}
	
	public override	string	GetTypeName() {
		return "Joker";
	}
	
	public	static	bool	OppositeFilter(BaseObject obj) {
		return !Filter(obj);
	}
	
	public	static	bool	Filter(BaseObject obj) {
		return obj is Joker;
	}

	public override void UseObjectAchievement () 
	{
		AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.JOKERS_USE, 1);
	}
    public override string Action()
    {
        return Localization.Get("lbl_action_joker");
    }
}
