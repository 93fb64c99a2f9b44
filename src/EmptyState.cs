/*
 * A state that does nothing and stays: keeps its object busy while a coroutine of the object does
 * the work (Filler's fill).
 */
public class EmptyState : BaseState
{
    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        return StateResult.KeepCurrentState;
    }
}
