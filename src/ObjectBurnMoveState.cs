/*
 * Collapse move after a line has burned (and the slide-in of refilled objects): the object glides
 * to its destination tile, is set on it at the end, then the next state follows, so Finishing
 * marks the object for its pending action on the new tile.
 */
using UnityEngine;

public class ObjectBurnMoveState : BaseMoveState
{
    const float duration = 0.3f;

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
        float k = Mathf.Clamp01(time / duration);
        Vector3 to = destination.objectsContainer.position;
        obj.transform.position = Vector3.Lerp(from, to, k);

        if (k < 1f)
        {
            return StateResult.KeepCurrentState;
        }

        obj.SetTile(destination);
        obj.transform.position = to;

        return new StateResult(StateResult.Code.RunNewState, nextState);
    }
}
