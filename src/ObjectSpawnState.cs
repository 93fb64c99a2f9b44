/*
 * Appearance of a new object: its view grows from nothing to its own scale in a short time, then
 * the next state follows. Works on the view only, so the object needs no tile yet.
 */
using UnityEngine;

public class ObjectSpawnState : BaseState
{
    const float duration = 0.3f;

    float time;
    Transform target;
    Vector3 scale;

    public override void OnStateStarting(FiniteStateAutomaton fsa)
    {
        base.OnStateStarting(fsa);

        BaseObject obj = (BaseObject)fsa.Owner;
        target = obj.CurrentView != null ? obj.CurrentView.transform : obj.transform;
        scale = target.localScale;
        target.localScale = Vector3.zero;
        time = 0f;
    }

    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        time += Time.deltaTime;
        float k = Mathf.Clamp01(time / duration);
        target.localScale = scale * k;

        return k >= 1f ? new StateResult(StateResult.Code.RunNewState, nextState) : StateResult.KeepCurrentState;
    }

    public override void OnStateFinishing(FiniteStateAutomaton fsa)
    {
        base.OnStateFinishing(fsa);

        // Left early (burn, removal...) or done: the view keeps its full size.
        if (target != null)
        {
            target.localScale = scale;
        }
    }
}
