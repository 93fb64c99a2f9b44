/*
 * Burning of an object in a full line: after the tile's delay the object leaves its tile and is
 * destroyed, and the state is left so Finished (the tile's burn callback) runs.
 */
using UnityEngine;

public class ObjectBurnState : BaseState
{
    public float delay;

    float time;

    public override void OnStateStarting(FiniteStateAutomaton fsa)
    {
        base.OnStateStarting(fsa);

        time = 0f;
    }

    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        time += Time.deltaTime;
        if (time < delay)
        {
            return StateResult.KeepCurrentState;
        }

        BaseObject obj = (BaseObject)fsa.Owner;
        obj.SetTile(null);
        obj.RemoveSelf();

        return StateResult.Terminate;
    }
}
