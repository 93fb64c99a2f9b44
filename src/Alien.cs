/*
 * Handles an alien pickup that reacts only to the first object acting on it. A ghost removes it. A
 * player collects it, which shifts the current level's goals by a reward chosen from alienNumber,
 * then either removes it or flies it to the HUD.
 */
using UnityEngine;

public class Alien : BaseObject {

	public int alienNumber;

	/// <summary>
	/// Set on the first PerformAction call whatever the acting object is, so later calls never
	/// apply bonuses a second time.
	/// </summary>
	private bool wasStomped = false;

	public float duration = 0.3f;

	/// <summary>
	/// The setter discards assignments, so the direction is always what the base getter returns.
	/// </summary>
	public override ObjectDirection Direction {
		get {
			return base.Direction;
		}
		set {
		}
	}

	public override void PerformAction (BaseObject obj) {
		if (wasStomped)
			return;
		
		base.PerformAction (obj);

		wasStomped = true;

		if (Ghost.Filter (obj))
			RemoveSelfWithEffect ();

		if (Player.Filter (obj)) {
			AddBonuses ();
			if (GameController.Instance.AchievedGoalOfObjectIfPresent (GetTypeName (), 0)) {
				RemoveSelfWithEffect ();
			} else {
				TransferObjectWithEffectToHUD (duration);
			}
		}

	}

	public override string GetTypeName () {
		return "Alien_"+alienNumber;
	}
	
	public override void UseObjectAchievement () {
		// For number 5, or any value outside 1 to 4, the enum's zero value stays here and is still
		// incremented.
		AchievementParameters achieveParam = 0;
		switch (alienNumber) {
		case 1:
			achieveParam = AchievementParameters.ALIEN_1_COUNT_PASSED;
			break;
		case 2:
			achieveParam = AchievementParameters.ALIEN_2_COUNT_PASSED;
			break;
		case 3:
			achieveParam = AchievementParameters.ALIEN_3_COUNT_PASSED;
			break;
		case 4:
			achieveParam = AchievementParameters.ALIEN_4_COUNT_PASSED;
			break;
		case 5:
			break;
		}
		
		AchievementsManager.Instance.IncrementParameterValue (achieveParam);
	}
	
	/// <summary>
	/// Alien 2 takes GetReward's 3 off the step limit and alien 3 takes 10 off the seconds limit.
	/// Aliens 1 and 4 add 10 and 20 to the points goal.
	/// </summary>
	private void AddBonuses () {
		switch (alienNumber) {
		case 1:
			GameController.Instance.currentLevelAchievments.earnNPoints += GetReward();
			break;
		case 2:
			GameController.Instance.currentLevelAchievments.finishLevelUnderNSteps -= GetReward();
			break;
		case 3:
			GameController.Instance.currentLevelAchievments.finishLevelUnderNSeconds -= GetReward();
			break;
		case 4:
			GameController.Instance.currentLevelAchievments.earnNPoints += GetReward();
			break;
		case 5:
			break;
		}
	}

	public int GetReward() {
		switch (alienNumber) {
			case 1:
					return 10;
			case 2:
					return 3;
			case 3:
					return 10;
			case 4:
					return 20;
			case 5:
					return 0;
			default:
					return 0;
		}
	}


	public static bool Filter (BaseObject obj) {
		return obj is Alien;
	}

	public override string Action () {
		return Localization.Get("lbl_action_creature");
	}
}
