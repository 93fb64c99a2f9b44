/*
 * Offers one extra move when the player is blocked. InitializePopup stores the level data, shows
 * the energy price and stops the game timer, so it must run before either button handler.
 * OnActivateEvent spends energy, records analytics and the achievement, grants an avatar-mode
 * move, refreshes the HUD and resumes play. OnEndLevelEvent instead removes the blocker and hands
 * the level to the failed view.
 */
using UnityEngine;

public class BlockedPopup : MonoBehaviour 
{
	LevelData levelData;
	LevelData levelAchivments;
	
	int amount;
	int priceEnergy;
	
	public GameObject failedPopup;
	public UILabel priceLabel;
	
	public AnaliticsEventTrigger analiticsBlockedTrigger;
	public AudioSource saveMeEffect;
	
	void OnEnable()
	{
		SoundExtensions.PlayEffect(saveMeEffect, true);
	}
	
	public void InitializePopup (LevelData data, LevelData achivments)
	{
		levelData = data;
		levelAchivments = achivments;
		
		amount = 1;
		priceEnergy = GameSettings.megaJumpEnergyPrice;

		// Abs keeps the shown price positive whatever sign the setting has.
		priceLabel.text = Mathf.Abs(priceEnergy).ToString();
		
		GameController.Instance.StopTimer();
	}
	
	public void OnActivateEvent()
	{
		if (EnergySystem.Instance.currentEnergy - 1 < 0)
		{
			EnergySystem.Instance.ShowRefillPopup();
			return;
		}
		
		GameAnaliticsParametrProcessor.SaveMeUsed += 1;
		GameAnaliticsParametrProcessor.FirstMegaJumpCount++;
		// True only on the first use, when the counter has just reached 1.
		GameAnaliticsParametrProcessor.FirstMegaJump = GameAnaliticsParametrProcessor.FirstMegaJumpCount == 1 ? true : false;
		
		analiticsBlockedTrigger.TriggerEvent();
		
		AchievementsManager.Instance.IncrementParameterValue(AchievementParameters.BLOCKER, 1);
		
		Player.Instance.SetAvatarModeOnMoves(amount);
		
		EnergySystem.Instance.currentEnergy -= priceEnergy;
		levelAchivments.earnNPoints -= 50;
		
		if (!ShipProgressController.Instance.IsProcessing)
			Board.Instance.MarkMovableTiles(true, false);
		
		if (GameController.RefreshHUD != null)
			GameController.RefreshHUD();
		
		PopupStack.Instance.ClosePopup();
		
		GameController.Instance.StartTimer();
		GameController.Instance.CheckBurn();
	}
	
	public void OnEndLevelEvent()
	{
		GameController.Instance.InitializeAnaliticsData();
		
		GameController.Instance.RemoveBlocker();
		
		PopupStack.Instance.ClosePopup();
		
		MainViewManager.Instance.OnLevelFailedViewEvent(levelData, levelAchivments);
	}
}
