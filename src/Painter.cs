/*
 * Each PerformMove targets the next tile in its direction. The base move runs only if CanMoveTo
 * allows it, but the paint state is entered with that tile either way and then returns to idle. It
 * cannot rotate, and its view flips on Y to face east or west. When the player enters its tile it
 * plays its destroy sound after the base handling.
 */
using UnityEngine;

public class Painter : MovableObject {
	
	public override bool CanRotate {
		get { return false; }
	}
	
	public	AudioSource		destroyEffect;
	
	protected PainterPaintState paintState = new PainterPaintState();
	
	public	override void PerformMove() {
		Tile destinationTile = Board.Instance.GetNextTile(GetTile(), Direction);
		if (CanMoveTo(destinationTile)) {
			base.PerformMove();
		}
		
		// The paint target is set even when the move above was refused.
		paintState.destination = destinationTile;
		paintState.nextState = idleState;
		
		fsa.SetState(paintState);
	}
	
	public override void UpdateView ()
	{
		base.UpdateView();
		
		// World rotation is cleared first. NORTH and SOUTH keep the previous CurrentViewRotation.
		view.transform.eulerAngles = Vector3.zero;
		
		if (Direction == ObjectDirection.EAST) {
			CurrentViewRotation = new Vector3(0, 180, 0);
		}
		else if (Direction == ObjectDirection.WEST) {
			CurrentViewRotation = Vector3.zero;
		}

		
	}
	
	protected override void OnPlayerEnterTile ()
	{
		base.OnPlayerEnterTile ();
		SoundExtensions.PlayEffect(destroyEffect, true);
	}
	
	public override void OnAnimationPlayed ()
	{
		base.OnAnimationPlayed();
		animator.Play("Idle");
	}
	
	public override	string	GetTypeName() {
		return "Painter";
	}

	public override void UseObjectAchievement () 
	{
		AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.PAINTS_ON_PAINTER, 1);
	}
}
