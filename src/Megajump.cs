/*
 * When a Ghost triggers it, it removes itself after the base handling. When the player enters it,
 * the player gets avatar mode for one move, unless the goals check returns true. Static filters
 * test for it.
 */
using UnityEngine;

public class Megajump : BaseObject {
	
	public override BaseObject.ObjectDirection Direction {
		get { return base.Direction; }
		set { }
	}
	
	public override void PerformAction (BaseObject obj) {
		base.PerformAction(obj);
		
		if (Ghost.Filter(obj)) {
			RemoveSelf();
		}
	}

	protected override void OnPlayerEnterTile ()
	{
		base.OnPlayerEnterTile ();
		
		if (!GameController.Instance.CheckGoalsWorks()) {
			Player.Instance.SetAvatarModeOnMoves(1);
		}
	}
	
	public static bool Filter(BaseObject obj) {
		return obj is Megajump;
	}
	
	public static bool OppositeFilter(BaseObject obj) {
		return !Filter(obj);
	}
	
	public	override	string	GetTypeName() {
		return "Megajump";
	}

	public override void UseObjectAchievement () 
	{
		AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.JUMP_OF_OBSTACLES, 1);
	}
    public override string Action()
    {
        return Localization.Get("lbl_action_megajump");
    }
}
