/*
 * Steps a ball onto the next tile in its direction when that tile exists, is unobstructed and
 * holds no non-force-field objects; otherwise the ball reverses and idles.
 */
using UnityEngine;

public class Ball : MovableObject {

	protected override void Awake()
	{
		base.Awake();
	}

	public override void PerformMove () {
		base.PerformMove ();

		Tile target = GetTileOnDirection ();
		if (target != null && !target.HasObstacle && target.ObjectsCountWithoutForceField() < 1) {
			GetTile ().State = TileState.FREE;
			MoveTo (target);
		} else {
			ChangeDirectionToOpposite ();
			HasMoved = true;
			fsa.SetState (idleState);
		}
	}

	public override string GetTypeName () { return "Ball"; }
}
