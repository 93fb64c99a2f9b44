/*
 * A movable object that moves by eating. Each PerformMove aims an eat state at the next tile in
 * its direction, and that state returns to idle afterwards. It cannot rotate, and its view only
 * flips 180 degrees on Y to face east or west. When the player enters its tile it plays the shared
 * destroy effect for its type before the base handling.
 */
using UnityEngine;

public class Eater : MovableObject {
	
	public override bool CanRotate {
		get { return false; }
	}

	public	AudioSource		eatEffect;
	
	protected EaterEatState	eatState = new EaterEatState();
	
	public	override void PerformMove() {
		eatState.destination = Board.Instance.GetNextTile(this.GetTile(), Direction);
		eatState.nextState = idleState;
		
		fsa.SetState(eatState);
	}
	
	public override void UpdateView ()
	{
		base.UpdateView();
		
		// World rotation is cleared first. NORTH and SOUTH leave CurrentViewRotation as it was.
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
		// Play effect set in ObjectManager.
		ObjectManager.Instance.PlayDestroyEffect(GetTypeName());
		
		base.OnPlayerEnterTile ();
	}

	public override void OnAnimationPlayed ()
	{
		base.OnAnimationPlayed();
		animator.Play("Idle");
	}
	
	public	override	string	GetTypeName() {
		return "Eater";
	}

	public override void UseObjectAchievement () 
	{
		AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.DESTROYED_ON_EATER, 1);
	}

}
