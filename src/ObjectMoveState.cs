/*
 * Plain move of an object (Ball): slides it to the destination tile over the object's moveDuration,
 * places it on that tile, marks it moved, reports the animation played, then the next state.
 */
using UnityEngine;

public class ObjectMoveState : BaseMoveState
{
    float time;
    Vector3 from;

    public override void OnStateStarting(FiniteStateAutomaton fsa)
    {
        base.OnStateStarting(fsa);

        from = ((BaseObject)fsa.Owner).transform.position;
        time = 0f;
    }

    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        BaseObject obj = (BaseObject)fsa.Owner;

        time += Time.deltaTime;
        float k = obj.moveDuration > 0f ? Mathf.Clamp01(time / obj.moveDuration) : 1f;
        obj.transform.position = Vector3.Lerp(from, destination.objectsContainer.position, k);

        if (k < 1f)
        {
            return StateResult.KeepCurrentState;
        }

        obj.SetTile(destination);
        obj.HasMoved = true;
        obj.OnAnimationPlayed();

        return new StateResult(StateResult.Code.RunNewState, nextState);
    }
}
