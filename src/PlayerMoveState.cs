/*
 * Moves the player to destination in one of two ways. A knight-shaped jump plays a directional
 * clip on the body and trail. A teleport tween shrinks, repositions and regrows the player, and is
 * used between portals and for any other offset. A countdown ends the state early, and the tile
 * changes in OnStateFinished for jumps or in OnTweenScaledDown for teleports.
 * OnStateAnimationFinishing resets the view after the rest of the countdown, and the static moving
 * and moved callbacks wrap the whole move.
 */
using UnityEngine;

public class PlayerMoveState : BaseMoveState {

	float	timeLeft;
	Player	baseObj;

	/// <summary>
	/// Both start true, so IsFinished reads true before any move has begun.
	/// </summary>
	bool	finished		= true,
			finishedAnim	= true;

	float delayScore = 0.4f;
	float speedUpTime = 0.4f;

	public bool IsFinished { get { return finishedAnim; } }

	public bool IsPoralMove { get; private set; }

	public override void OnStateStarting (FiniteStateAutomaton fsa) {
		base.OnStateStarting (fsa);

		finished = false;
		finishedAnim = false;

		Player player = (Player) fsa.Owner;
		baseObj = player;

		if(Player.PlayerMovingCallback != null)
		Player.PlayerMovingCallback();

		if (Player.Instance.GetTile ().HasObject (Portal.Filter) && destination.HasObject (Portal.Filter)) {
			TweenScale scAnim = TweenScale.Begin (player.gameObject, 0.3f, Vector3.zero);
			scAnim.method = UITweener.Method.EaseOut;
			scAnim.SetOnFinished (OnTweenScaledDown);
			player.PlayTeleport ();
			timeLeft = 0.9f;
			IsPoralMove = true;

		} else {
			// Offset from source to destination. From (3,3) to (4,5) it is (1,2), which plays
			// Move_Up_12 turned 180 degrees.
			Vector2 jump = new Vector2 (destination.X - Player.Instance.GetTile ().X, destination.Y - Player.Instance.GetTile ().Y);

			// Positive x offsets turn body and trail 180 degrees about Y, and negative ones use no
			// turn. The clip depends only on the vertical sign and the 12 or 21 shape.
			if (jump.x == 1 && jump.y == 2) {
				player.PlayAnimation ("Move_Up_12");
				player.CurrentViewRotation = new Vector3 (0, 180, 0);
				player.trailAnimator.transform.localEulerAngles = new Vector3 (0, 180, 0);
				player.trailAnimator.Play ("L_Up_1", 0, 0.0f);
			} else if (jump.x == 2 && jump.y == 1) {
				player.PlayAnimation ("Move_Up_21");
				player.CurrentViewRotation = new Vector3 (0, 180, 0);
				player.trailAnimator.transform.localEulerAngles = new Vector3 (0, 180, 0);
				player.trailAnimator.Play ("L_Up_2", 0, 0.0f);
			} else if (jump.x == 2 && jump.y == -1) {
				player.PlayAnimation ("Move_Down_21");
				player.CurrentViewRotation = new Vector3 (0, 180, 0);
				player.trailAnimator.transform.localEulerAngles = new Vector3 (0, 180, 0);
				player.trailAnimator.Play ("L_Down_1", 0, 0.0f);
			} else if (jump.x == 1 && jump.y == -2) {
				player.PlayAnimation ("Move_Down_12");
				player.CurrentViewRotation = new Vector3 (0, 180, 0);
				player.trailAnimator.transform.localEulerAngles = new Vector3 (0, 180, 0);
				player.trailAnimator.Play ("L_Down_2", 0, 0.0f);
			} else if (jump.x == -1 && jump.y == 2) {
				player.PlayAnimation ("Move_Up_12");
				player.CurrentViewRotation = new Vector3 (0, 0, 0);
				player.trailAnimator.transform.localEulerAngles = new Vector3 (0, 0, 0);
				player.trailAnimator.Play ("L_Up_1", 0, 0.0f);
			} else if (jump.x == -2 && jump.y == 1) {
				player.PlayAnimation ("Move_Up_21");
				player.CurrentViewRotation = new Vector3 (0, 0, 0);
				player.trailAnimator.transform.localEulerAngles = new Vector3 (0, 0, 0);
				player.trailAnimator.Play ("L_Up_2", 0, 0.0f);
			} else if (jump.x == -2 && jump.y == -1) {
				player.PlayAnimation ("Move_Down_21");
				player.CurrentViewRotation = new Vector3 (0, 0, 0);
				player.trailAnimator.transform.localEulerAngles = new Vector3 (0, 0, 0);
				player.trailAnimator.Play ("L_Down_1", 0, 0.0f);
			} else if (jump.x == -1 && jump.y == -2) {
				player.PlayAnimation ("Move_Down_12");
				player.CurrentViewRotation = new Vector3 (0, 0, 0);
				player.trailAnimator.transform.localEulerAngles = new Vector3 (0, 0, 0);
				player.trailAnimator.Play ("L_Down_2", 0, 0.0f);
			} else {
				// teleport

				TweenScale scAnim = TweenScale.Begin (player.gameObject, 0.3f, Vector3.zero);
				scAnim.method = UITweener.Method.EaseOut;
				scAnim.SetOnFinished (OnTweenScaledDown);
				player.PlayTeleport ();
				// The tween chain lasts 0.9 s, three steps of 0.3 s. Without a shifter, finished
				// turns true after 0.5 s (0.9 minus 0.4), so the state can end while IsPoralMove
				// is still true, and the tile change is left to OnTweenScaledDown.
				timeLeft = 0.9f;
				IsPoralMove = true;
				return;
			}
			timeLeft = player.CurrentAnimationLength;
		}
	}

	public override void OnStateStarted (FiniteStateAutomaton fsa) {
		base.OnStateStarted (fsa);
		Player player = (Player)fsa.Owner;
		Tile source = player.GetTile ();
		if (source != null && !source.HasObject(Joker.Filter)) {
			// Skipped when a joker shares the source tile. Otherwise the state is first set
			// without a view check and then assigned OCCUPIED.
			source.SetStateWithoutVarifyView (TileState.FREE);
			source.State = TileState.OCCUPIED;
		}
	}

	public override StateResult OnStateWorking (FiniteStateAutomaton fsa) {
		timeLeft -= Time.deltaTime;

		// A shifter at the destination makes the state run to the full clip length instead of
		// ending 0.4 s early.
		if (destination.HasObject (Shifter.Filter))
			finished = timeLeft <= 0.0f;
		else
			finished = timeLeft - speedUpTime <= 0.0f;

		// Once 0.4 s or less remain, the score callback fires on every working frame, not only
		// once.
		if (timeLeft <= delayScore)
		if (Player.PlayerShowScoreCallback != null)
			Player.PlayerShowScoreCallback();

		return finished ? new StateResult (StateResult.Code.RunNewState, nextState) : StateResult.KeepCurrentState;
	}

	public override void OnStateFinished (FiniteStateAutomaton fsa) {
		base.OnStateFinished (fsa);

		Player player = (Player) fsa.Owner;

		if (!IsPoralMove) {
			Tile oldTile = player.GetTile ();
			player.ChangeTile (destination);

			// Shifter

			if (!destination.HasObject (Shifter.Filter))
				player.gameObject.transform.localPosition = Vector3.zero;

			// After ChangeTile, the view and trail are moved back to the old tile's world position
			// so the jump is drawn from there.
			player.MoveViewToWorldPos (oldTile.transform.position);
			player.trailAnimator.gameObject.transform.position = oldTile.transform.position;
		}					
		player.HasMoved = true;

		// With a shifter, finished was set only at timeLeft <= 0, so the cleanup's checks pass and
		// it runs at once.
		if (destination.HasObject (Shifter.Filter)) {
			OnStateAnimationFinishing(fsa);
		}

		if(Player.PlayerMovedCallback != null)
		Player.PlayerMovedCallback();
	}

	/// <summary>
	/// After the working state ends early, keeps counting down the remaining speed-up time, then
	/// returns view, body and trail to their tile and idles.
	/// </summary>
	public override void OnStateAnimationFinishing (FiniteStateAutomaton fsa) {
		if (!finished || finishedAnim)
			return;

		Player player = (Player) fsa.Owner;

		timeLeft -= Time.deltaTime;
		if (timeLeft > 0.0f)
			return;

		finishedAnim = true;

		player.MoveViewLocal (Vector3.zero);
		if (!destination.HasObject (Shifter.Filter))
			player.transform.localPosition = Vector3.zero;
		player.trailAnimator.gameObject.transform.localPosition = Vector3.zero;
		player.PlayAnimation ("Idle");
	}

	/// <summary>
	/// Runs once the player has shrunk to zero. The tile moves to destination and the player slides
	/// there in world space before regrowing in OnTweenMoved.
	/// </summary>
	private void OnTweenScaledDown()
	{
		baseObj.ChangeTile (destination);

		baseObj.gameObject.transform.localScale = Vector3.zero;

		TweenPosition pAnim = TweenPosition.Begin (baseObj.gameObject, 0.3f, destination.transform.position, true);
		pAnim.SetOnFinished (OnTweenMoved);
	}
	
	private void OnTweenMoved()
	{
		TweenScale scAnim = TweenScale.Begin(baseObj.gameObject,0.3f, Vector3.one);
		scAnim.method = UITweener.Method.EaseOut;
		scAnim.SetOnFinished(OnTweenFinished);

		baseObj.PlayTeleport ();
	}
	
	private void OnTweenFinished()
	{
		finished = true;
		IsPoralMove = false;
	}
}
