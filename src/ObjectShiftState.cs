/*
 * Shift of an object with its row or column (Shifter): the object starts where its tile was and
 * slides to the tile over GameSettings.shiftDuration. On a tile that wrapped to the other edge the
 * object comes in from outside the board while a clone of its view leaves on the far side.
 */
using UnityEngine;

public class ObjectShiftState : BaseState
{
    public Vector3 cloneOffset;

    float time;
    float duration;
    Vector3 from;

    public override void OnStateStarting(FiniteStateAutomaton fsa)
    {
        base.OnStateStarting(fsa);

        BaseObject obj = (BaseObject)fsa.Owner;
        obj.CloneView(-cloneOffset);
        obj.transform.localPosition += cloneOffset;

        from = obj.transform.localPosition;
        duration = GameSettings.shiftDuration;
        time = 0f;
    }

    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        BaseObject obj = (BaseObject)fsa.Owner;

        time += Time.deltaTime;
        float k = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
        obj.transform.localPosition = Vector3.Lerp(from, Vector3.zero, k);

        if (k < 1f)
        {
            return StateResult.KeepCurrentState;
        }

        obj.RemoveClone();
        obj.MoveViewLocal(Vector3.zero);
        obj.OnAnimationPlayed();

        return new StateResult(StateResult.Code.RunNewState, nextState);
    }
}
