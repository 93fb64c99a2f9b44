/*
 * Runs the base finish only when the player or a ghost shares the shifter's tile, then removes the
 * shifter if removeSelf is set.
 */
using UnityEngine;


public class ShifterShiftState : ObjectShiftState {

	public bool removeSelf;

	public override void OnStateFinished (FiniteStateAutomaton fsa) {
		BaseObject shifter = (BaseObject) fsa.Owner;

		if(Player.Instance.GetTile () != shifter.GetTile() && !shifter.GetTile().HasObject(Ghost.Filter))
		{
			return;
		}

		base.OnStateFinished (fsa);

		if(removeSelf)
			shifter.RemoveSelfWithEffect ();
	}
}
