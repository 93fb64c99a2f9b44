/*
 * A movable object that wanders. Each PerformMove chooses uniformly at random among the
 * cross-adjacent tiles that hold no movable object and are not the player's tile. It then enters a
 * move state toward that tile, with idle as the follow-on. With no candidate, or a null tile, it
 * marks itself moved and goes idle. PlayAnimation picks a clip from the step's direction and sets
 * moveDuration to that clip's length.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ghost : MovableObject {
	
	public	Transform root;
	
	public override BaseObject.ObjectDirection Direction {
		get { return base.Direction; }
		set { }
	}
	
	public override bool CanTriggerObjects {
		get { return true; }
	}
	
	protected GhostMoveState ghostState = new GhostMoveState();
	
	public override void PerformMove () {
		base.PerformMove ();
		
		// Probilistic model of ghost's move.
		Tile newTile;
		List<Tile> potentialMoves = new List<Tile>();
		
		var neighbors = Board.Instance.GetNearCrossTiles(GetTile());
		foreach (var item in neighbors) {
			if (item.HasObject(MovableObject.Filter) || item == Player.Instance.GetTile()) {
				continue;
			}
			
			potentialMoves.Add(item);
		}
		
		// A ghost boxed in on all sides loses its turn but counts as moved.
		if (potentialMoves.Count == 0) {
			HasMoved = true;
			fsa.SetState(idleState);
			return;			
		}
		
		// The int overload of Random.Range excludes the maximum, so the index runs from 0 to Count
		// - 1.
		newTile = potentialMoves[Random.Range(0, potentialMoves.Count)];
		
		if (GetTile() == null || newTile == null) {
			HasMoved = true;
			fsa.SetState(idleState);
			return;
		}
		
		ghostState.destination = newTile;
		ghostState.nextState = idleState;
		
		fsa.SetState(ghostState);
	}
	
	public void PlayAnimation (Tile target) {
		if (target.X > GetTile().X) {
			animator.Play("Move_Horizontal");
			// The same horizontal clip serves both ways; moving toward larger X mirrors the view
			// 180 degrees on Y.
			view.transform.localEulerAngles = new Vector3(0, 180, 0);
		}
		else if (target.X < GetTile().X) {
			animator.Play("Move_Horizontal");
			view.transform.localEulerAngles = new Vector3(0, 0, 0);
		}
		else if (target.Y > GetTile().Y) {
			animator.Play("Move_Vertical_Up");
		}
		else if (target.Y < GetTile().Y)  {
			animator.Play("Move_vertical_Down");
		}
			
		// The length of the first clip on layer 0 becomes the move duration.
		this.moveDuration = this.animator.GetCurrentAnimationClipState(0)[0].clip.length;
	}
	
	public override void OnAnimationPlayed()
	{
		base.OnAnimationPlayed();
		animator.Play("Idle");
	}
	
	public override	string	GetTypeName() {
		return "Ghost";
	}
	
	public	static	bool	Filter(BaseObject obj) {
		return obj is Ghost;
	}
	
	public	static	bool	OppositeFilter(BaseObject obj) {
		return !Filter(obj);
	}

	public override void UseObjectAchievement () 
	{
		AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.HURT_GHOSTS, 1);
	}
}
