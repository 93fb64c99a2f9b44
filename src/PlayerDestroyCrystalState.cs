/*
 * Plays the player destroying the crystal on destination. It scores the tile, frees it, shows the
 * animation and pulses the ray, then after 0.5 s switches to nextState, disabling the ray and
 * marking the player moved.
 */
using UnityEngine;

public class PlayerDestroyCrystalState : BaseState {

	public Tile destination;

	float timeLeft;
	bool finished;
	Player player;

	public override void OnStateStarting (FiniteStateAutomaton fsa) {
		base.OnStateStarting (fsa);

		player = Player.Instance;

		finished = false;

		// A null destination skips scoring and freeing, but the ray pulse and timer still run.
		if (destination != null) {
			GameController.Instance.currentLevelAchievments.earnNPoints += ScoreCounter.Instance.CountStep (destination,true,true,true);

			destination.State = TileState.FREE;
			Player.Instance.ShowAnimation(destination);
		}
			
		UIWidget rayW = player.ray.GetComponent<UIWidget>();
		rayW.height=50;
		// Shrinks the ray from 50 to 16 over 0.3 s; RayScaledDown then grows it to 32 over 0.2 s.
		TweenHeight th = TweenHeight.Begin(rayW,0.3f,16);

		if(th!=null)
		{
			th.SetOnFinished(new EventDelegate.Callback(RayScaledDown));
		}

		timeLeft = 0.5f;		
	}
	
	private void RayScaledDown()
	{
		UIWidget rayW = player.ray.GetComponent<UIWidget>();
		TweenHeight.Begin(rayW, 0.2f, 32);
	}

	public override StateResult OnStateWorking (FiniteStateAutomaton fsa) {

		timeLeft -= Time.deltaTime;
		finished = timeLeft <= 0.0f;
		
		return finished ? new StateResult (StateResult.Code.RunNewState, nextState) : StateResult.KeepCurrentState;
	}

	public override void OnStateFinishing (FiniteStateAutomaton fsa) {
		base.OnStateFinishing (fsa);

		player.EnableRay (false);
		player.HasMoved = true;
	}
}
