/*
 * A pickup. When the player triggers it, it flies to the HUD energy target while shrinking to 0.4
 * scale over duration seconds. On arrival it adds one energy and refreshes the HUD. After the
 * controller's energy scale animation it runs the tutorial check and the achievement, then removes
 * itself. A trigger by anything other than the player, or a missing HUD target, removes it at
 * once.
 */
using UnityEngine;

public class Energetic : BaseObject {
	
	public float duration = 0.6f;
	
	public override BaseObject.ObjectDirection Direction {
		get { return base.Direction; }
		set { }
	}
	
	public override void PerformAction (BaseObject obj) {
		base.PerformAction(obj);
		if (Player.Filter(obj)) {
			GameObject target = HUD.Instance.energyFlyTo;
			
			if (target == null) {
				RemoveSelf();
				return;
			}
			
			// The object is reparented to the controller's transfer panel before tweening. The
			// final true in TweenPosition.Begin makes the target a world position.
			gameObject.transform.parent = GameController.Instance.transferingPanel.transform;
			ParentChanged(gameObject, 20);
			TweenScale.Begin(gameObject, duration, Vector3.one * 0.4f);
			
			TweenPosition tp = TweenPosition.Begin(gameObject, duration, target.transform.position, true);
			tp.AddOnFinished(OnMovedToHUD);
		}
		else {
			RemoveSelf();
		}
	}

	void OnScaledOut() {
		ShowTutorialAtFirstTime(null);
		UseObjectAchievement();
		RemoveSelf();
	}

	void OnMovedToHUD() {
		// Energy is incremented before the refresh, so the HUD shows the new value.
		EnergySystem.Instance.currentEnergy++;
		
		if (GameController.RefreshHUD != null) {
			GameController.RefreshHUD();
		}
		GameController.Instance.OnScaleAnimationEnergy(OnScaledOut);
	}
	
	public	override	string	GetTypeName() {
		return "Energetic";
	}

	public override void UseObjectAchievement () 
	{
		AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.EVERGY_BONUSES, 1);
	}
    public override string Action()
    {
        return Localization.Get("lbl_action_energetic");
    }
}
