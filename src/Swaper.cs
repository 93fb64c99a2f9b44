/*
 * Moves a board piece one tile in its facing direction through a swap state that hands back to
 * idle. It plays a move sound when the target tile is free and a swap sound otherwise, turns its
 * view east or west, and counts each use toward achievements.
 */
using UnityEngine;

public class Swaper : MovableObject
{
	//animator & states
	protected SwaperSwapState swapState = new SwaperSwapState();
    public Transform objectContainer;

    public AudioSource move, swap;

	//public methods
	public override void PerformMove()
	{
		base.PerformMove();

        // The target is the neighbouring tile in Direction. It and nextState are both assigned
        // before the state is handed to fsa.
        swapState.destination = Board.Instance.GetNextTile(GetTile(), Direction);
        
		swapState.nextState = idleState;
		fsa.SetState(swapState);

        if (swapState.destination.IsFree)
        {
            move.PlayEffect();
        }
        else
        {
            swap.PlayEffect();
        }
	}

    public override void UpdateView()
    {
        base.UpdateView();
        // Rotation is reset first. Only EAST (a 180-degree turn about Y) and WEST set a view
        // rotation, so any other direction keeps the previous CurrentViewRotation.
        view.transform.eulerAngles = Vector3.zero;
        if (Direction == ObjectDirection.EAST)
        {
            CurrentViewRotation = new Vector3(0, 180, 0);
        }
        else if (Direction == ObjectDirection.WEST)
        {
            CurrentViewRotation = new Vector3(0, 0, 0);
        }
    }

    //inherited methods
    public override void OnAnimationPlayed()
    {
        base.OnAnimationPlayed();
        animator.Play("Idle");
    }

	public override string GetTypeName()
	{
		return "Swaper";
	}

    public override void UseObjectAchievement()
    {
        AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.USE_SWAPER, 1);
    }
}
