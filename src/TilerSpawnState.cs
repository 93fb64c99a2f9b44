/*
 * Spawns up to tiler.Power butterflies one after another. Each TriggerButterflyes call receives
 * Spawning as its callback, so the next spawn starts only when the previous one reports back.
 * Spawning stops early when the board offers no tile, and the tiler is then removed or sent to the
 * HUD.
 */
using UnityEngine;

public class TilerSpawnState : BaseMoveState {

	bool	finished;

	/// <summary>
	/// Not reset in OnStateStarting, so the count carries over if the same state instance starts
	/// again.
	/// </summary>
	int amountSpawned = 0;

	Tiler tiler;

	public override void OnStateStarting (FiniteStateAutomaton fsa) {
		base.OnStateStarting (fsa);
		
		tiler = (Tiler) fsa.Owner;

		Spawning ();
	}

	private void Spawning()
	{
		// A Power of 0 or less finishes immediately without spawning.
		if (amountSpawned >= tiler.Power) {
			finished = true;
			return;
		}
		
		Tile tile = Board.Instance.GetBestForFullLineTile ();

		if (tile != null) {
			tiler.TriggerButterflyes (tile,amountSpawned++,new Callback(Spawning));
		} else {
			finished = true;
		}
	}

	public override StateResult OnStateWorking (FiniteStateAutomaton fsa) {
	
		if (finished) {
			if (GameController.Instance.AchievedGoalOfObjectIfPresent (tiler.GetTypeName (), 0)) {
				tiler.RemoveSelfWithEffect ();
			} else {
				tiler.TransferObjectWithEffectToHUD (0.6f);
			}
		}

		return finished ? new StateResult (StateResult.Code.RunNewState, nextState) : StateResult.KeepCurrentState;
	}
	
	public override void OnStateFinishing (FiniteStateAutomaton fsa) {
		base.OnStateFinishing (fsa);
		
		Tiler tiler = (Tiler) fsa.Owner;
		tiler.HasMoved = true;
	}
}
