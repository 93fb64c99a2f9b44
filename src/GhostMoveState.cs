/*
 * Move of a ghost to a neighbouring tile: plays the ghost's move animation (which sets its
 * moveDuration), waits that long, sets the ghost on the tile, then the next state.
 */
using UnityEngine;

public class GhostMoveState : BaseMoveState
{
    float timeLeft;

    public override void OnStateStarting(FiniteStateAutomaton fsa)
    {
        base.OnStateStarting(fsa);

        Ghost ghost = (Ghost)fsa.Owner;
        ghost.PlayAnimation(destination);
        timeLeft = ghost.moveDuration;
    }

    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft > 0f)
        {
            return StateResult.KeepCurrentState;
        }

        Ghost ghost = (Ghost)fsa.Owner;
        ghost.SetTile(destination);
        ghost.OnAnimationPlayed();
        ghost.HasMoved = true;

        return new StateResult(StateResult.Code.RunNewState, nextState);
    }
}
