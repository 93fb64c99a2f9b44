/*
 * Explosion of a bomb: runs the bomb's burn coroutine on the bomb and stays until the coroutine
 * calls back, then the next state follows.
 */
public class BombFireState : BaseState
{
    bool burned;

    public override void OnStateStarting(FiniteStateAutomaton fsa)
    {
        base.OnStateStarting(fsa);

        burned = false;
        Bomb bomb = (Bomb)fsa.Owner;
        bomb.StartCoroutine(bomb.BurnCoroutine(OnBurned));
    }

    void OnBurned()
    {
        burned = true;
    }

    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        return burned ? new StateResult(StateResult.Code.RunNewState, nextState) : StateResult.KeepCurrentState;
    }
}
