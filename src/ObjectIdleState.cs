/*
 * Resting state of a board object: stays until another state is set, and reports the object as
 * idle through BaseObject.IdleCallback each time it is entered.
 */
public class ObjectIdleState : BaseState
{
    public override void OnStateStarted(FiniteStateAutomaton fsa)
    {
        base.OnStateStarted(fsa);

        if (BaseObject.IdleCallback != null)
        {
            BaseObject.IdleCallback((BaseObject)fsa.Owner);
        }
    }

    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        return StateResult.KeepCurrentState;
    }
}
