/*
 * Offers a player who has failed the level extra moves or extra seconds so they can keep playing.
 * InitializePopup chooses the offer from the fail type and takes its size from the shop product,
 * or from a settings default. A saved counter for each offer type decides whether this showing is
 * free. It then stops the game timer and adds one progress row for each level goal. OnBuyEvent
 * either passes a paid offer to the shop or applies a free one and resumes play, while
 * OnEndLevelEvent opens the failed view.
 */
using UnityEngine;

public class SaveMePopup : MonoBehaviour {

	LevelData levelData;
	LevelData levelAchivments;

	public GameObject goalPrefab;
	public GameObject failedPopup;
	public GameObject childForGoals;
	
	public AudioSource saveMeEffect;
	public UILabel messageLabel;
	public UILabel propositionLabel;
	public UILabel priceLabel;
    public UILabel hintLabel;

	public Sprite burn;
	public Sprite makeNmoves;
	public Sprite nPoints;
	public Sprite time;
	public Sprite blocked;

	FailType failType;
	private int amount;
	private Product prodOutOfMoves;
	private Product prodOutOfTime;
	private bool isFreeOutOfMoves;
	private bool isFreeOutOfTime;

	public AnaliticsEventTrigger outOfMovesAnalit;
	public AnaliticsEventTrigger outOfTimeAnalit;

    int goalCounter = 0;
    float goalSpace = 195;

    /// <summary>
    /// Subscribed only while enabled, and OnDisable removes the same handler, so only a visible
    /// popup reacts to OnProductsVerified.
    /// </summary>
    private void OnEnable() {
        SoundExtensions.PlayEffect(saveMeEffect, true);
        
        Messenger.AddListener("OnProductsVerified", UpdatePrice);
    }

    private void OnDisable() {
        Messenger.RemoveListener("OnProductsVerified", UpdatePrice);
    }

    /// <summary>
    /// Must run before the buy and end buttons are used, since they read the data stored here. For
    /// Blocked, no labels or price are set; it only stops the timer and builds the goal rows.
    /// </summary>
    public void InitializePopup(FailType failtype,LevelData data,LevelData achivments)
	{
		this.levelData = data;
		this.levelAchivments = achivments;
		this.failType = failtype;

		this.prodOutOfMoves = ShopManager.Instance.Find("moves");
		this.prodOutOfTime = ShopManager.Instance.Find ("time");
		switch (failtype) 
		{
		case FailType.OutOfMoves:
                
			// The settings quantity is the fallback, and a product that is found replaces it with
			// its first item's quantity, truncated to int.
			this.amount = GameSettings.purchaseMovesQuantiy;
			if (prodOutOfMoves != null)
			{
				this.amount = (int)prodOutOfMoves.items[0].quantity;
			}
				
			this.messageLabel.text = Localization.Get("lbl_outofmoves_message"); 
			this.propositionLabel.text = string.Format (Localization.Get("btn_outofmoves_propose"),amount);
			ShowOutOfMovesPrice ();
			break;

		case FailType.OutOfTime:
			this.amount = GameSettings.purchaseSecondsQuantity;
			if (prodOutOfTime != null)
			{
				this.amount = (int)prodOutOfTime.items[0].quantity;
			}
			this.messageLabel.text = Localization.Get("lbl_outoftime_message"); 
			this.propositionLabel.text = string.Format (Localization.Get("btn_outoftime_propose"), amount);
			ShowOutOfTimePrice ();
			break;

		case FailType.Blocked:
			
			break;
		}

		GameController.Instance.StopTimer();
		VisualizeData();
	}

	private void ShowOutOfMovesPrice()
	{
		// The counter goes up when the free offer is shown, not when it is taken. With
		// saveMeMovesFree = 2, the first two showings read 0 and 1 and are free, storing 1 and
		// then 2. The third showing reads 2 and shows the store price.
		int freeMovesCount = PlayerPrefs.GetInt ("outOfMovesFree",0);
		if (freeMovesCount >= GameSettings.saveMeMovesFree)
		{
			priceLabel.text = ShopManager.Instance.GetPriceBySku ("moves"); 
			isFreeOutOfMoves = false;
		}
		else
		{
			priceLabel.text = Localization.Get("lbl_price_free");
			isFreeOutOfMoves = true;
			PlayerPrefs.SetInt ("outOfMovesFree",freeMovesCount+1);
			PlayerPrefs.Save();
		}
	}

	private void ShowOutOfTimePrice()
	{
		// Uses the same free-allowance scheme as the moves offer, with its own key and limit.
		int freeTimeCount = PlayerPrefs.GetInt ("outOfTimeFree",0);
		if (freeTimeCount >= GameSettings.saveMeTimeFree)
		{
			priceLabel.text = ShopManager.Instance.GetPriceBySku ("time"); 
			isFreeOutOfTime = false;
		}
		else
		{
			priceLabel.text = Localization.Get("lbl_price_free");
			isFreeOutOfTime = true;
			PlayerPrefs.SetInt ("outOfTimeFree",freeTimeCount+1);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Sets both saved counters back to 0, so the next showings are free again up to the configured
	/// limits.
	/// </summary>
	public static void ClearHistory()
	{
		PlayerPrefs.SetInt ("outOfMovesFree",0);
		PlayerPrefs.SetInt ("outOfTimeFree",0);
		PlayerPrefs.Save();
	}

	private void VisualizeData()
	{
		// Each goal with a positive target gets a row showing achieved against required, and
		// goalCounter gives every new row the next slot.
		if (levelData.burnNLines>0)
		{
			GameObject g = InstantiateLocal();
			g.GetComponent<GoalVisualize>().InitializeGoal(levelAchivments.burnNLines,levelData.burnNLines,burn.name,true);
			goalCounter++;
		}
		
		if (levelData.earnNPoints>0)
		{
			GameObject g = InstantiateLocal();
			g.GetComponent<GoalVisualize>().InitializeGoal(levelAchivments.earnNPoints,levelData.earnNPoints,nPoints.name,true);
			goalCounter++;
		}
		
		if (levelData.makeNSteps>0)
		{
			GameObject g = InstantiateLocal();
			g.GetComponent<GoalVisualize>().InitializeGoal(levelAchivments.makeNSteps,levelData.makeNSteps,makeNmoves.name,true);
			goalCounter++;
		}
		
		// Conditions are paired by index, so levelAchivments.objectsCondition must have at least
		// as many entries as levelData's, in the same order. The icon is looked up from the
		// achievements entry's name.
		for (int i=0;i<levelData.objectsCondition.Count;i++)
		{
			GameObject g = InstantiateLocal();
			BaseObject baseObj = ObjectManager.Instance.GetBaseObjectByName(levelAchivments.objectsCondition[i].name);
			g.GetComponent<GoalVisualize>().InitializeGoal(levelAchivments.objectsCondition[i].amount,levelData.objectsCondition[i].amount,baseObj.iconMini.spriteName,true);
			goalCounter++;
		}
	}

	private GameObject InstantiateLocal()
	{
		GameObject goal = (GameObject)GameObject.Instantiate(goalPrefab);
		goal.transform.parent = childForGoals.transform;
        // Rows step down by goalSpace from the prefab position plus (-20, 340): row 0 is at +340
        // on y, row 1 at +145 and row 2 at -50.
        goal.transform.localPosition = goalPrefab.transform.position - new Vector3(20f, -340f + goalSpace * goalCounter, 0);
		goal.transform.localScale = this.gameObject.transform.localScale;
		goal.transform.localRotation = Quaternion.identity;
		return goal;
	}

	public void OnBuyEvent()
	{
		// Counted on every press, whether the offer is paid or free.
		GameAnaliticsParametrProcessor.SaveMeUsed++;
		switch (failType) 
		{
		
		case FailType.OutOfMoves:
			if (!isFreeOutOfMoves)
			{
				ShopManager.Instance.Purchase(prodOutOfMoves);
			}
			else
			{
				// A free offer raises the move limit right here, while the paid branch only calls
				// ShopManager.Purchase.
				levelData.finishLevelUnderNSteps += amount;
				GameAnaliticsParametrProcessor.FirstSaveMovesCount++;
				GameAnaliticsParametrProcessor.FirstSaveMoves = GameAnaliticsParametrProcessor.FirstSaveMovesCount == 1;
				outOfMovesAnalit.TriggerEvent();
				FinishBuyEvent();
				AnimatedText.Instance .QueueText(string.Format(Localization.Get("lbl_+x_moves"),amount));
			}
			break;
			
		case FailType.OutOfTime:
			if (!isFreeOutOfTime)
			{
				ShopManager.Instance.Purchase(prodOutOfTime);
			}
			else
			{
				// Time gets one second more than the amount shown to the player: with an amount of
				// 30, the limit grows by 31 while the text still says 30.
				levelData.finishLevelUnderNSeconds += amount+1;
				GameAnaliticsParametrProcessor.FirstSaveTimeCount++;
				GameAnaliticsParametrProcessor.FirstSaveTime = GameAnaliticsParametrProcessor.FirstSaveTimeCount == 1;
				outOfTimeAnalit.TriggerEvent();
				FinishBuyEvent();
				AnimatedText.Instance.QueueText(string.Format(Localization.Get("lbl_+y_seconds"),amount));
			}
			break;
			
		case FailType.Blocked:
			break;

		}

	}
	
	/// <summary>
	/// Resumes play after a free save. It refreshes the HUD if RefreshHUD has subscribers, closes
	/// this popup, restarts the timer stopped in InitializePopup and then runs CheckBurn.
	/// </summary>
	private void FinishBuyEvent()
	{
		ShopManager.Instance.SoundEffectPurchased(null);
		if (GameController.RefreshHUD!=null)
		{
			GameController.RefreshHUD();
		}
		PopupStack.Instance.ClosePopup ();
		GameController.Instance.StartTimer();
		GameController.Instance.CheckBurn();
	}

	public void OnEndLevelEvent ()
	{
		GameController.Instance.InitializeAnaliticsData ();
		GameController.Instance.RemoveBlocker ();
		PopupStack.Instance.ClosePopup ();
		MainViewManager.Instance.OnLevelFailedViewEvent (levelData, levelAchivments);
		TutorialController.Instance.OnCloseTutorial ();
	}

	void UpdatePrice ()
	{
		// Rewrites the label with the store price for the current offer type, and Blocked leaves
		// it unchanged.
		switch (failType) 
		{
		case FailType.OutOfMoves:
			priceLabel.text = ShopManager.Instance.GetPriceBySku ("moves");
			break;
			
		case FailType.OutOfTime:
			priceLabel.text = ShopManager.Instance.GetPriceBySku ("time");
			break;
			
		case FailType.Blocked:
			break;
			
		}
	}
}
