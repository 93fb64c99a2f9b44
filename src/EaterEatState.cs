/*
 * Move of an eater one tile in its direction (wrapping at the edges): a crystal on the destination
 * is eaten and the tile freed, the eater is set on the destination and its view plays the move
 * from the old place, a clone covering the other edge on a wrap. A blocked eater (a void tile,
 * the player or another object ahead) stays.
 */
using UnityEngine;

/// <summary>
/// The state hands control to nextState speedUpTime seconds before the move animation ends.
/// OnStateAnimationFinishing then plays out the rest and resets the view.
/// </summary>
public class EaterEatState : BaseMoveState
{
    /// <summary>
    /// Set once the countdown reaches speedUpTime. OnStateWorking uses it to move on, and
    /// OnStateAnimationFinishing waits for it.
    /// </summary>
    bool finished;
    /// <summary>
    /// Marks the view cleanup as done so it runs only once. It is preset for a blocked move, which
    /// has nothing to clean up.
    /// </summary>
    bool finishedAnim;
    float timeLeft;
    /// <summary>
    /// Example: a 0.8 s animation moves to the next state after about 0.3 s. The last 0.5 s is
    /// counted down in OnStateAnimationFinishing.
    /// </summary>
    float speedUpTime = 0.5f;

    public override void OnStateStarting(FiniteStateAutomaton fsa)
    {
        base.OnStateStarting(fsa);

        finished = false;
        finishedAnim = false;

        Eater eater = (Eater)fsa.Owner;
        Tile source = eater.GetTile();

        // A blocked eater does not move. With timeLeft at 0, OnStateWorking finishes on the first
        // frame, and HasMoved is still set in OnStateFinishing.
        if (source == null || destination == null || !eater.CanMoveTo(destination))
        {
            finishedAnim = true;
            timeLeft = 0f;
            return;
        }

        // The tile is freed before SetTile puts the eater on it.
        if (destination.IsOccupied)
        {
            destination.State = TileState.FREE;
            eater.eatEffect.PlayEffect(true);
        }

        Vector3 cloneOffset = Vector3.zero;
        // This is the board's full width in world units, for example 6 tiles of size 1 give 6. The
        // offset is applied only when a move crosses an edge, and its sign depends on which edge.
        float size = Board.Instance.width * Board.Instance.tileSize;

        if (source.X == 0 && destination.X == Board.Instance.width - 1)
        {
            cloneOffset += new Vector3(size, 0, 0);
        }
        else if (source.X == Board.Instance.width - 1 && destination.X == 0)
        {
            cloneOffset += new Vector3(-size, 0, 0);
        }

        if (source.Y == 0 && destination.Y == Board.Instance.height - 1)
        {
            cloneOffset += new Vector3(0, Board.Instance.height * Board.Instance.tileSize, 0);
        }
        else if (source.Y == Board.Instance.height - 1 && destination.Y == 0)
        {
            cloneOffset += new Vector3(0, -Board.Instance.height * Board.Instance.tileSize, 0);
        }

        // The position is read before SetTile so the view can start from where the eater stood.
        Vector3 oldPos = eater.transform.position;

        eater.SetTile(destination);

        // The object snaps onto its new tile while the view is put back at the old world position,
        // so the animation plays from there toward the tile.
        eater.transform.localPosition = Vector3.zero;
        eater.MoveViewToWorldPos(oldPos);

        eater.CloneView(-cloneOffset);
        eater.transform.localPosition += cloneOffset;

        if (eater.Direction == BaseObject.ObjectDirection.NORTH)
        {
            eater.PlayAnimation("Move_Up");
        }
        else if (eater.Direction == BaseObject.ObjectDirection.SOUTH)
        {
            eater.PlayAnimation("Move_Down");
        }
        else
        {
            eater.PlayAnimation("Move_Side");
        }

        // This countdown keeps running in OnStateAnimationFinishing after the state hands over.
        timeLeft = eater.CurrentAnimationLength;
    }

    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        timeLeft -= Time.deltaTime;
        // Example: timeLeft 0.45 gives 0.45 - 0.5 ≤ 0, so finished is set.
        finished = timeLeft - speedUpTime <= 0f;

        return finished ? new StateResult(StateResult.Code.RunNewState, nextState) : StateResult.KeepCurrentState;
    }

    public override void OnStateFinishing(FiniteStateAutomaton fsa)
    {
        base.OnStateFinishing(fsa);

        ((Eater)fsa.Owner).HasMoved = true;
    }

    public override void OnStateAnimationFinishing(FiniteStateAutomaton fsa)
    {
        // Runs only after OnStateWorking has handed over and before cleanup. It spends the
        // remaining speedUpTime.
        if (!finished || finishedAnim)
        {
            return;
        }

        timeLeft -= Time.deltaTime;
        if (timeLeft > 0f)
        {
            return;
        }

        // Set before the cleanup so later calls return at once.
        finishedAnim = true;

        Eater eater = (Eater)fsa.Owner;
        // The clone is removed and the view and object are put back on the tile before the eater
        // is told the animation was played.
        eater.RemoveClone();
        eater.MoveViewLocal(Vector3.zero);
        eater.transform.localPosition = Vector3.zero;
        eater.OnAnimationPlayed();
    }
}
