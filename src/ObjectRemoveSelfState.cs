/*
 * Removal of an object: at once (immediate) or after its view shrinks away. The removal starts on
 * entering the state, so it completes even if another state follows; the object stays busy here
 * until it is gone. An object flying to the HUD is left to its flight, which removes it on arrival.
 */
using System.Collections;
using UnityEngine;

public class ObjectRemoveSelfState : BaseState
{
    public bool immediate;

    const float duration = 0.3f;

    public override void OnStateStarting(FiniteStateAutomaton fsa)
    {
        base.OnStateStarting(fsa);

        BaseObject obj = (BaseObject)fsa.Owner;
        if (immediate)
        {
            obj.RemoveSelf();
        }
        else if (GameController.Instance.transferingPanel == null || obj.transform.parent != GameController.Instance.transferingPanel.transform)
        {
            obj.StartCoroutine(Shrink(obj));
        }
    }

    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        return StateResult.KeepCurrentState;
    }

    static IEnumerator Shrink(BaseObject obj)
    {
        Transform target = obj.CurrentView != null ? obj.CurrentView.transform : obj.transform;
        Vector3 scale = target.localScale;

        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            target.localScale = scale * (1f - time / duration);
            yield return null;
        }

        obj.RemoveSelf();
    }
}
