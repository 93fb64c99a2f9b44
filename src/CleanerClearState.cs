/*
 * Action of a cleaner: clears up to Power occupied tiles, each shown by a ray and glow, scored as
 * a step and freed; then the rays go and the cleaner is removed, or flies to its goal on the HUD.
 */
using UnityEngine;

public class CleanerClearState : BaseState
{
    const float duration = 0.5f;

    float timeLeft;

    public override void OnStateStarting(FiniteStateAutomaton fsa)
    {
        base.OnStateStarting(fsa);

        Cleaner cleaner = (Cleaner)fsa.Owner;
        for (int i = 0; i < cleaner.Power; i++)
        {
            Tile tile = Board.Instance.GetRandomOccupiedTile(null);
            if (tile == null)
            {
                break;
            }

            cleaner.ShowAnimation(tile, i);
            GameController.Instance.currentLevelAchievments.earnNPoints += ScoreCounter.Instance.CountStep(tile, true, false, true);
            tile.State = TileState.FREE;
        }

        timeLeft = duration;
    }

    public override StateResult OnStateWorking(FiniteStateAutomaton fsa)
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft > 0f)
        {
            return StateResult.KeepCurrentState;
        }

        Cleaner cleaner = (Cleaner)fsa.Owner;
        cleaner.DeleteRays();

        if (GameController.Instance.AchievedGoalOfObjectIfPresent(cleaner.GetTypeName(), 0))
        {
            // The removal state is now current; the cleaner stays busy in it until gone.
            cleaner.RemoveSelfWithEffect();
            return StateResult.KeepCurrentState;
        }

        cleaner.TransferObjectWithEffectToHUD(0.6f);
        return new StateResult(StateResult.Code.RunNewState, nextState);
    }
}
