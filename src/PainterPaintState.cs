/*
 * Moves a painter one tile and animates it, including wrap-around moves between opposite board
 * edges. On a wrap the view is cloned a board span away, so the painter shows on both edges during
 * the move. The state reports finished half a second before its countdown ends.
 * OnStateAnimationFinishing then spends the rest of that time before removing the clone and
 * resetting positions.
 */
using UnityEngine;

public class PainterPaintState : BaseMoveState {

	bool		finished;
	bool		finishedAnim;
	float		timeLeft;
	float		speedUpTime = 0.5f;

	public override void OnStateStarting (FiniteStateAutomaton fsa) {
		base.OnStateStarting (fsa);

		finishedAnim = false;

		Painter painter = (Painter) fsa.Owner;

		// When the painter is blocked, a timeLeft of 0 ends the state on the next working frame
		// with no move, and the cleanup still runs right after.
		if (painter.CanMoveTo (destination)) {
			painter.GetTile().State = TileState.OCCUPIED;

			if (destination.State == TileState.OCCUPIED) 
				destination.State = TileState.FREE;

		} else {
			timeLeft = 0.0f;
			return;
		}

		Tile source = painter.GetTile ();
		Vector3 cloneOffset = Vector3.zero;

		// A step from the first column to the last, or back, is a wrap. On both axes the offset is
		// Board.max_width tiles, not the board's width or height.
		if (source.X == 0 && destination.X == Board.Instance.width - 1) {
			cloneOffset += new Vector3 (Board.max_width*Board.Instance.tileSize, 0, 0);
		} else if (source.X == Board.Instance.width - 1 && destination.X == 0) {
			cloneOffset += new Vector3 (-Board.max_width*Board.Instance.tileSize, 0, 0);
		}

		if (source.Y == 0 && destination.Y == Board.Instance.height - 1) {
			cloneOffset += new Vector3 (0, Board.max_width*Board.Instance.tileSize, 0);
		} else if (source.Y == Board.Instance.height - 1 && destination.Y == 0) {
			cloneOffset += new Vector3 (0, -Board.max_width*Board.Instance.tileSize, 0);
		}

		Vector3 oldPos = painter.gameObject.transform.position;

		// After SetTile the body is zeroed on its new tile and the view is moved back to oldPos,
		// so the animation starts from where the painter was drawn.
		painter.SetTile (destination);

		painter.gameObject.transform.localPosition = Vector3.zero;
		painter.MoveViewToWorldPos (oldPos);

		painter.CloneView (-cloneOffset);

		painter.gameObject.transform.localPosition += cloneOffset;

		// && binds tighter than ||. A rightward step, or a wrap from the last column, plays
		// Move_Left turned 180 degrees; a leftward step plays it unturned.
		if(source.X == Board.Instance.width - 1 && destination.X == 0 ||destination.X > source.X && cloneOffset == Vector3.zero) {
			painter.PlayAnimation("Move_Left");
			painter.CurrentViewRotation = new Vector3(0.0f, 180.0f, 0.0f);
		}
		else if(source.X == 0 && destination.X == Board.Instance.width - 1 || destination.X < source.X && cloneOffset == Vector3.zero) {
			painter.PlayAnimation("Move_Left");
			painter.CurrentViewRotation = new Vector3(0.0f, 0.0f, 0.0f);
		}
		else if(source.Y == Board.Instance.height - 1 && destination.Y == 0 || destination.Y > source.Y && cloneOffset == Vector3.zero) {
			painter.PlayAnimation("Move_Up");
		}
		else if(source.Y == 0 && destination.Y == Board.Instance.height - 1 || destination.Y < source.Y && cloneOffset == Vector3.zero) {
			painter.PlayAnimation("Move_Down");
		}

		// With a 2 s clip, timeLeft is 1.0, the state finishes after 0.5 s, and cleanup follows
		// about 0.5 s later.
		timeLeft = painter.CurrentAnimationLength - 1.0f;
	}

	public override StateResult OnStateWorking (FiniteStateAutomaton fsa) {

		timeLeft -= Time.deltaTime;
		finished = timeLeft - speedUpTime <= 0.0f;
				
		return finished ? new StateResult (StateResult.Code.RunNewState, nextState) : StateResult.KeepCurrentState;
	}

	public override void OnStateFinishing (FiniteStateAutomaton fsa) {
		base.OnStateFinishing (fsa);

		Painter painter = (Painter) fsa.Owner;
		painter.HasMoved = true;
	}

	public override void OnStateAnimationFinishing (FiniteStateAutomaton fsa) {
		if (!finished || finishedAnim)
			return;

		timeLeft -= Time.deltaTime;
		if (timeLeft > 0.0f)
			return;

		finishedAnim = true;

		Painter painter = (Painter) fsa.Owner;
		painter.RemoveClone ();
		painter.MoveViewLocal (Vector3.zero);

		painter.transform.localPosition = Vector3.zero;

		painter.OnAnimationPlayed ();
	}
}
