/*
 * Shifts a row or column. When triggered, it plays its move animation, flags its shift state to
 * remove it, and asks the board to shift the row or column in its direction by Power. Its view
 * shows one of three arrow variants by Power (1 or less, 2, 3 or more). The active variant
 * supplies the animator and the left and right flames used by the animation. The move clip's
 * length becomes moveDuration and GameSettings.shiftDuration.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shifter : BaseObject {
	
	public	GameObject	oneArrow;
	public	GameObject	twoArrow;
	public	GameObject	threeArrow;
	
	public	GameObject	oneArrowLeftFlame;
	public	GameObject	oneArrowRightFlame;
	
	public	GameObject	twoArrowLeftFlame;
	public	GameObject	twoArrowRightFlame;
	
	public	GameObject	threeArrowLeftFlame;
	public	GameObject	threeArrowRightFlame;
	
	GameObject	leftFlame;
	GameObject	rightFlame;
	
	protected override void Awake ()
	{
		base.Awake();
		// The base shiftState is replaced with a ShifterShiftState. PerformAction casts to that
		// type.
		shiftState = new ShifterShiftState();
	}
	
	List<SetRenderQueue> GetAllRenderQueueScripts(GameObject obj) {
		List<SetRenderQueue> ret = new List<SetRenderQueue>();
		SetRenderQueue mainScript = obj.GetComponent<SetRenderQueue>();
		SetRenderQueue[] childrenScripts = obj.GetComponentsInChildren<SetRenderQueue>();
		if (mainScript != null) {
			ret.Add(mainScript);
		}
		if (childrenScripts != null && childrenScripts.Length > 0) {
			ret.AddRange(childrenScripts);
		}
		return ret;
	}
	
	public override void UpdateView ()
	{
		base.UpdateView ();	
		// The order matters: ShowArrow activates a variant, DefineLocalVariables reads which one
		// is active, and ShowFlame uses the flames that were picked.
		ShowArrow();
		DefineLocalVariables();
		ShowFlame(false);
	}
	
	void DefineLocalVariables () {
		if (oneArrow.activeSelf) {
			animator = oneArrow.GetComponent<Animator>();
			leftFlame = oneArrowLeftFlame;
			rightFlame = oneArrowRightFlame;	
		} else if (twoArrow.activeSelf) {
			animator = twoArrow.GetComponent<Animator>();
			leftFlame = twoArrowLeftFlame;
			rightFlame = twoArrowRightFlame;	
		} else if (threeArrow.activeSelf) {
			animator = threeArrow.GetComponent<Animator>();	
			leftFlame = threeArrowLeftFlame;
			rightFlame = threeArrowRightFlame;	
		}
	}
	
	void ShowArrow () {
		// For example, Power 0 shows one arrow and Power 5 shows three.
		oneArrow.SetActive(Power <= 1);
		twoArrow.SetActive(Power == 2);
		threeArrow.SetActive(Power >= 3);
	}
	
	public override void PerformAction (BaseObject obj) {
		base.PerformAction (obj);
		PlayMoveAnimation();
		(shiftState as ShifterShiftState).removeSelf = true;
		Board.Instance.ShiftRowOrColumn(GetTile(), Direction, Power);
	}
	
	void ShowFlame (bool show) {
		leftFlame.SetActive(show);
		rightFlame.SetActive(show);
	}
	
	void PlayMoveAnimation () 
	{	
		animator.Play("Move");	
		// The duration comes from the clip just started and is shared through
		// GameSettings.shiftDuration.
		moveDuration = CurrentAnimationLength;
		GameSettings.shiftDuration = moveDuration;
		ShowFlame(true);
	}
	
	public override void OnAnimationPlayed()
	{
		base.OnAnimationPlayed();
		
		// After the move, if the player stands on this tile and the goal check returns false, this
		// object itself, not a copy, flies to the HUD.
		if (GetTile() == Player.Instance.GetTile()) {
			if (!GameController.Instance.AchievedGoalOfObjectIfPresent (GetTypeName (), 0)) {
				TransferObjectWithEffectToHUD(0.6f);
			}
		}
		
		animator.Play("Idle");		
		ShowFlame(false);
	}
	
	public	static	bool	Filter(BaseObject obj) {
		return obj is Shifter;
	}
	
	public	override	string	GetTypeName() {
		return "Shifter";
	}

	public override void UseObjectAchievement () 
	{
		AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.USES_SHIFTER, 1);
	}
    public override string Action()
    {
        return Localization.Get("lbl_action_shifter");
    }
}
