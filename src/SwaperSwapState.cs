/*
 * Moves a swapper to destination and, when that tile is not plainly empty, exchanges it with the
 * tile's objects. For wrap-around moves, both the swapper and the destination objects get view
 * clones a board span away. Each late step pins the destination objects to the swapper's
 * objectContainer so they follow the animation. The tiles are swapped as the state finishes, and
 * clones and offsets are cleared once the countdown, which ends the state 0.4 s early, runs out.
 */
using UnityEngine;

public class SwaperSwapState : BaseMoveState {

	bool	finished;
	bool	finishedAnim;
	float	timeLeft;
	bool	swapObjects;
	float speedUpTime=0.4f;

	public override void OnStateStarting (FiniteStateAutomaton fsa) {
		base.OnStateStarting (fsa);

		finishedAnim = false;

		Swaper swaper = (Swaper) fsa.Owner;
		Tile source = swaper.GetTile ();

		// True unless the destination is non-void, unoccupied and holds no objects besides force
		// fields. A void destination therefore always plays a swap clip.
		swapObjects = !(destination.State != TileState.VOID && !destination.IsOccupied && destination.ObjectsCountWithoutForceField() == 0);

		Vector3 cloneOffset = Vector3.zero;

		// The wrap offset is a full board width or height in world units. For example, width 6
		// with tileSize 1 gives 6 to the right when moving from column 0 to column 5.
		if (source.X == 0 && destination.X == Board.Instance.width - 1) {
			cloneOffset += new Vector3 (Board.Instance.width*Board.Instance.tileSize, 0, 0);
		} else if (source.X == Board.Instance.width - 1 && destination.X == 0) {
			cloneOffset += new Vector3 (-Board.Instance.width*Board.Instance.tileSize, 0, 0);
		}

		if (source.Y == 0 && destination.Y == Board.Instance.height - 1) {
			cloneOffset += new Vector3 (0, Board.Instance.height*Board.Instance.tileSize, 0);
		} else if (source.Y == Board.Instance.height - 1 && destination.Y == 0) {
			cloneOffset += new Vector3 (0, -Board.Instance.height*Board.Instance.tileSize, 0);
		}
		
		// The swapper's view clone goes at -offset and its body at +offset, while the destination
		// objects are cloned at +offset.
		swaper.CloneView (-cloneOffset);

		swaper.gameObject.transform.localPosition += cloneOffset;

		destination.CloneObjectsView (cloneOffset);

		Player player = destination.GetObject <Player> ();
		if (player != null) {
			// Refreshed with true here, and with false in OnStateFinished once its clone is
			// removed.
			player.RefreshView (true);
		}

		if(source.X == Board.Instance.width - 1 && destination.X == 0 ||destination.X > source.X && cloneOffset == Vector3.zero) {
			swaper.PlayAnimation(swapObjects ? "Swap_Side" : "Move_Side");
			swaper.CurrentViewRotation = new Vector3(0.0f, 180.0f, 0.0f);
		}
		else if(source.X == 0 && destination.X == Board.Instance.width - 1 || destination.X < source.X && cloneOffset == Vector3.zero) {
			swaper.PlayAnimation(swapObjects ? "Swap_Side" : "Move_Side");
			swaper.CurrentViewRotation = new Vector3(0.0f, 0.0f, 0.0f);
		}
		else if(source.Y == Board.Instance.height - 1 && destination.Y == 0 || destination.Y > source.Y && cloneOffset == Vector3.zero) {
			swaper.PlayAnimation(swapObjects ? "Swap_Up" : "Move_Up");
		}
		else if(source.Y == 0 && destination.Y == Board.Instance.height - 1 || destination.Y < source.Y && cloneOffset == Vector3.zero) {
			swaper.PlayAnimation(swapObjects ? "Swap_Down" : "Move_Down");
		}

		timeLeft = swaper.CurrentAnimationLength;
	}

	public override StateResult OnStateWorking (FiniteStateAutomaton fsa) {
		timeLeft -= Time.deltaTime;
		finished = timeLeft-speedUpTime <= 0.0f;

		return finished ? new StateResult (StateResult.Code.RunNewState, nextState) : StateResult.KeepCurrentState;
	}

	public override StateResult OnStateLateStep (FiniteStateAutomaton fsa) {
		if (swapObjects) {
			Swaper swaper = (Swaper) fsa.Owner;
			if (swaper.objectContainer != null)
				destination.SetObjectsPosition (swaper.objectContainer.position, true);
		}
		
		return base.OnStateLateStep (fsa);
	}

	public override void OnStateFinishing (FiniteStateAutomaton fsa) {
		base.OnStateFinishing (fsa);

		Swaper swaper = (Swaper) fsa.Owner;
		swaper.HasMoved = true;

		// Keeps the swapper drawn at its old world position after the tile swap, and snaps the
		// exchanged objects to the container.
		Vector3 oldPos = swaper.transform.position;

		swaper.GetTile().Swap(destination);

		swaper.MoveViewToWorldPos (oldPos);
		destination.SetObjectsPosition (swaper.objectContainer.position, true);
	}

	public override void OnStateFinished (FiniteStateAutomaton fsa) {
		base.OnStateFinished (fsa);

		Player player = destination.GetObject <Player> ();
		if (player != null) {
			player.RemoveClone ();
			player.transform.localPosition = Vector3.zero;
			player.RefreshView (false);
		}
	}

	/// <summary>
	/// Runs once after finished, spending the remaining 0.4 s before it removes both clones and
	/// returns the swapper and objects to their tile positions.
	/// </summary>
	public override void OnStateAnimationFinishing (FiniteStateAutomaton fsa) {
		if (!finished || finishedAnim)
			return;

		timeLeft -= Time.deltaTime;
		if (timeLeft > 0.0f)
			return;

		finishedAnim = true;

		Swaper swaper = (Swaper) fsa.Owner;
		swaper.RemoveClone ();

		swaper.MoveViewLocal (Vector3.zero);

		swaper.gameObject.transform.localPosition = Vector3.zero;

		destination.SetObjectsPosition(Vector3.zero, false);
		destination.RemoveCloneObjectsView ();

		swaper.OnAnimationPlayed ();
	}
}
