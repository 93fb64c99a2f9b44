/*
 * Shows the pre-level popup. InitializePopup builds goal tiles and a time or move limit from a
 * LevelData. Start builds a scrollable strip of character cards from PlayersController's list.
 * Taps, drags, scroll stops, Messenger events and table repositions all lead to
 * ExecuteRecenterItem or EndPointList, which call CenterOn. CenterOn focuses a card, may make its
 * character current, refreshes the bonus panel and play/buy button, and springs the strip so the
 * card sits at the panel centre. OnEnable and OnDisable add and remove the same Messenger
 * listeners, and goal tiles parked on disable are destroyed by the next VisualizeData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelStartPopup : Popup
{
	/// <summary>
	/// Set by InitializePopup and read again by OnClickButton for the energy cost and to start the
	/// game, so InitializePopup has to run before the button is used.
	/// </summary>
	private LevelData levelData;

	/// <summary>
	/// Incremented after each goal tile is created; InstantiateLocal multiplies it by goalSpace to
	/// place the next tile further right.
	/// </summary>
	private int goalCounter;

	public UILabel priceLabel;

	public GameObject priceGameobject;

	public UILabel levelLabel;

	public GameObject childForGoals;

	public GameObject goalPrefab;

	private float goalSpace = 170f;

	public GameObject energyObject;

	public UILabel time_movesStringLabel;

	public UILabel time_movesResultLabel;

	public UILabel energyRequired;

	public Sprite burn;

	public Sprite makeNmoves;

	public Sprite underNSteps;

	public Sprite time;

	public Sprite nPoints;

	public GameObject underPopupBlocker;

	public UILabel bonusTime;

	public UILabel bonusMove;

	public UILabel bonusMegajump;

	public UITable bonusItem;

	public GameObject characterItem;

	public UITable characterList;

	/// <summary>
	/// Cards in the order of PlayersController's list at Start; previous and next neighbours are
	/// taken by index in this list.
	/// </summary>
	private List<CharacterItemShow> characterItemShowList = new List<CharacterItemShow>();

	public UIScrollView mScrollView;

	/// <summary>
	/// Scratch index used only inside UpdateBonusInformation and reset to int.MinValue at its end.
	/// </summary>
	private int indexPlayerCharacter = int.MinValue;

	/// <summary>
	/// Spring strength for every centring after the first one following an enable.
	/// </summary>
	public float springStrength = 10f;

	public SpringPanel.OnFinished onFinished;

	public UILabel buttonLabel;

	public UILabel bonusLabel;

	public UISprite buttonSprite;

	public UISprite buttonBackgroundSprite;

	public GameObject bonusBackground;

	/// <summary>
	/// Card to the right of the focused card, or null at the end; set by UpdateBonusInformation and
	/// cleared on disable.
	/// </summary>
	private CharacterItemShow nextCharacterItem;

	private CharacterItemShow previousCharacterItem;

	public Collider2D buttonCollider;

	public AudioSource dragEffect;

	/// <summary>
	/// Becomes true once Start has built the cards, so later OnEnable calls hook AddEventReferance
	/// themselves; on the first enable Start does the hooking.
	/// </summary>
	private bool isStart;

	public Transform tableofOldGoals;

	/// <summary>
	/// Character being described by UpdateBonusInformation, cleared when it returns.
	/// </summary>
	private PlayerCharacter playerCharacter;

	/// <summary>
	/// Last character focused by CenterOn; OnClickButton compares it with the current character to
	/// choose between play and purchase.
	/// </summary>
	private PlayerCharacter selectCharacter;

	/// <summary>
	/// While true, the next centring uses strength 99 instead of springStrength; OnDisable sets it
	/// back to true.
	/// </summary>
	private bool firstLoad = true;

	/// <summary>
	/// Set when a drag-finish is handled and cleared when a new drag starts, so repeated
	/// drag-finish events are ignored while the spring is still running.
	/// </summary>
	private bool onMove;

	private SpringPanel _springPanel;

	/// <summary>
	/// Duration in seconds of the alpha fades in EsingObject.
	/// </summary>
	private float timeEsing = 0.15f;

	/// <summary>
	/// Closes only when this popup is on top of the stack, so a "ClosePopupManual" broadcast
	/// doesn't pop another popup.
	/// </summary>
	public void ClosePopup()
	{
		if (PopupStack.CurrentPopup == base.gameObject)
		{
			PopupStack.Instance.ClosePopup();
		}
	}

	public void InitializePopup(LevelData data)
	{
		levelData = data;
		VisualizeData();
	}

	private void VisualizeData()
	{
		// Destroys tiles that OnDisable parked under tableofOldGoals when the popup was last
		// shown.
		ClearAllOldGoals();
		energyRequired.text = levelData.energy.ToString();
		levelLabel.text = string.Format(Localization.Get("lbl_start_level"), levelData.id);
		// Each positive counter adds one tile, in this order: lines, points, steps, then one tile
		// per object condition.
		if (levelData.burnNLines > 0)
		{
			GameObject goal = InstantiateLocal();
			goal.GetComponent<GoalWithoutCheckVisualize>().InitializeGoal(levelData.burnNLines, burn.name);
			goalCounter++;
		}
		if (levelData.earnNPoints > 0)
		{
			GameObject goal = InstantiateLocal();
			goal.GetComponent<GoalWithoutCheckVisualize>().InitializeGoal(levelData.earnNPoints, nPoints.name);
			goalCounter++;
		}
		if (levelData.makeNSteps > 0)
		{
			GameObject goal = InstantiateLocal();
			goal.GetComponent<GoalWithoutCheckVisualize>().InitializeGoal(levelData.makeNSteps, makeNmoves.name);
			goalCounter++;
		}
		for (int i = 0; i < levelData.objectsCondition.Count; i++)
		{
			GameObject goal = InstantiateLocal();
			// An object condition is shown with the mini icon sprite of the BaseObject found by
			// its name.
			BaseObject baseObjectByName = ObjectManager.Instance.GetBaseObjectByName(levelData.objectsCondition[i].name);
			goal.GetComponent<GoalWithoutCheckVisualize>().InitializeGoal(levelData.objectsCondition[i].amount, baseObjectByName.iconMini.spriteName);
			goalCounter++;
		}
		if (levelData.finishLevelUnderNSeconds > 0)
		{
			time_movesStringLabel.text = Localization.Get("lbl_start_time");
			time_movesResultLabel.text = levelData.finishLevelUnderNSeconds.ToString();
		}
		// When both limits are positive this block runs second, so the move limit's text is the
		// one shown.
		if (levelData.finishLevelUnderNSteps > 0)
		{
			time_movesStringLabel.text = Localization.Get("lbl_start_moves");
			time_movesResultLabel.text = levelData.finishLevelUnderNSteps.ToString();
		}
		// Layout waits for the panel's next geometry update; the handler removes itself, so it
		// runs once for each VisualizeData.
		base.gameObject.GetComponent<UIPanel>().onGeometryUpdated += OnRepopsitionGoals;
	}

	private void OnRepopsitionGoals()
	{
		base.gameObject.GetComponent<UIPanel>().onGeometryUpdated -= OnRepopsitionGoals;
		childForGoals.GetComponent<UITable>().Reposition();
		// Recentres the character strip after the goals are laid out.
		EndPointList();
	}

	private GameObject InstantiateLocal()
	{
		GameObject goal = UnityEngine.Object.Instantiate(goalPrefab);
		goal.transform.parent = childForGoals.transform;
		// Initial spot: for the third tile (goalCounter 2) the offset from the prefab's position
		// is x = -160 + 170 × 2 = 180, y = 40.
		goal.transform.localPosition = goalPrefab.transform.position + new Vector3(-160f + goalSpace * goalCounter, 40f, 0f);
		goal.transform.localScale = childForGoals.transform.localScale;
		goal.transform.localRotation = Quaternion.identity;
		return goal;
	}

	public void ClearAllGoals()
	{
		if (childForGoals.transform.childCount != 0)
		{
			// Destroy takes effect at the end of the frame, so the child count and indices stay
			// valid during the loop.
			for (int i = childForGoals.transform.childCount - 1; i >= 0; i--)
			{
				UnityEngine.Object.Destroy(childForGoals.transform.GetChild(i).gameObject);
			}
		}
	}

	/// <summary>
	/// Runs from OnDisable and moves every tile under tableofOldGoals, which leaves childForGoals
	/// empty for the next level's goals.
	/// </summary>
	public void ChacngeParentAllGoals()
	{
		if (childForGoals.transform.childCount != 0)
		{
			// Reparenting removes the child from childForGoals at once, so walking backwards keeps
			// the remaining indices valid.
			for (int i = childForGoals.transform.childCount - 1; i >= 0; i--)
			{
				childForGoals.transform.GetChild(i).position = Vector3.zero;
				childForGoals.transform.GetChild(i).parent = tableofOldGoals;
			}
		}
	}

	public void ClearAllOldGoals()
	{
		if (tableofOldGoals.transform.childCount != 0)
		{
			for (int i = tableofOldGoals.transform.childCount - 1; i >= 0; i--)
			{
				UnityEngine.Object.Destroy(tableofOldGoals.transform.GetChild(i).gameObject);
			}
		}
	}

	public void OnCloseEvent()
	{
		// Closes through the stack's own level-start close call, not the generic ClosePopup.
		PopupStack.Instance.CloseLevelStartPopup();
	}

	public void Start()
	{
		List<PlayerCharacter> playerCharacterList = PlayersController.Instance.playerCharacterList;
		foreach (PlayerCharacter item in playerCharacterList)
		{
			// Each card gets OnClickItem as its tap callback.
			CharacterItemShow characterItemShow = NGUITools.AddChild(characterList.gameObject, characterItem).GetComponent<CharacterItemShow>();
			characterItemShowList.Add(characterItemShow);
			characterItemShow.UpdateCharecterItem(item, OnClickItem);
		}
		// AddEventReferance runs once, on the scroll panel's next geometry update.
		mScrollView.panel.onGeometryUpdated += AddEventReferance;
		isStart = true;
	}

	/// <summary>
	/// Points each card at the instance in PlayersController's list with the same workName, so
	/// cards hold the fresh objects after the list updates or a purchase; cards with no match keep
	/// their old object.
	/// </summary>
	private void UpdateCharacterList()
	{
		if (characterItemShowList.Count == 0 || PlayersController.Instance.playerCharacterList.Count == 0)
		{
			return;
		}
		foreach (CharacterItemShow itemShow in characterItemShowList)
		{
			if (PlayersController.Instance.playerCharacterList.Find((PlayerCharacter p) => p.characterData.workName == itemShow.playerCharacter.characterData.workName) != null)
			{
				itemShow.playerCharacter = PlayersController.Instance.playerCharacterList.Find((PlayerCharacter p) => p.characterData.workName == itemShow.playerCharacter.characterData.workName);
			}
		}
	}

	/// <summary>
	/// One-shot setup after the strip has geometry: it resets and repositions the table, recentres
	/// once repositioning ends, hooks the drag events, and blocks input under the popup for 0.3
	/// seconds.
	/// </summary>
	private void AddEventReferance()
	{
		mScrollView.panel.onGeometryUpdated -= AddEventReferance;
		if (GameSettings.debugMode)
		{
			UnityEngine.Debug.Log("characterList.transform.localPosition" + characterList.transform.localPosition.y);
		}
		characterList.transform.localPosition = Vector3.zero;
		characterList.repositionNow = true;
		characterList.onReposition += EndPointList;
		if (mScrollView != null)
		{
			mScrollView.onDragFinishWithDirection += ExecuteRecenterItemWithDirection;
			// A new drag plays the drag sound and clears onMove through EndMove.
			mScrollView.onDragStarted += EndMove;
			mScrollView.onStoppedMoving += ExecuteRecenterItem;
		}
		underPopupBlocker.SetActive(true);
		StartCoroutine(IsBlocking(0.3f));
	}

	private IEnumerator IsBlocking(float time)
	{
		yield return new WaitForSeconds(time);
		underPopupBlocker.SetActive(false);
	}

	private void OnEnable()
	{
		childForGoals.GetComponent<UITable>().enabled = true;
		// "PurchaseCharacter" triggers both recentring and the card refresh.
		Messenger.AddListener("ClosePopupManual", ClosePopup);
		Messenger.AddListener<PlayerCharacter>("ChoseNewCharacter", OnCenter);
		Messenger.AddListener("EnergyUpdate", UpdateEnergy);
		Messenger.AddListener("PurchaseCharacter", ExecuteRecenterItem);
		if (isStart)
		{
			mScrollView.panel.onGeometryUpdated += AddEventReferance;
		}
		Messenger.AddListener("PlayerCharacterListUpdated", UpdateCharacterList);
		Messenger.AddListener("PurchaseCharacter", UpdateCharacterList);
	}

	private IEnumerator StartCenterOn()
	{
		yield return new WaitForSeconds(0.4f);
		EndPointList();
	}

	private void OnDisable()
	{
		// Parks the goal tiles so the next VisualizeData can destroy them.
		ChacngeParentAllGoals();
		Messenger.RemoveListener<PlayerCharacter>("ChoseNewCharacter", OnCenter);
		Messenger.RemoveListener("EnergyUpdate", UpdateEnergy);
		Messenger.RemoveListener("PurchaseCharacter", ExecuteRecenterItem);
		mScrollView.onDragFinishWithDirection -= ExecuteRecenterItemWithDirection;
		mScrollView.onDragStarted -= EndMove;
		mScrollView.onStoppedMoving -= ExecuteRecenterItem;
		characterList.onReposition -= EndPointList;
		Messenger.RemoveListener("ClosePopupManual", ClosePopup);
		firstLoad = true;
		// Stale neighbours are cleared so a tap or short drag after re-enable does nothing until a
		// card is focused again.
		nextCharacterItem = null;
		previousCharacterItem = null;
		Messenger.RemoveListener("PlayerCharacterListUpdated", UpdateCharacterList);
		Messenger.RemoveListener("PurchaseCharacter", UpdateCharacterList);
	}

	private void OnCenter(PlayerCharacter target)
	{
	}

	/// <summary>
	/// A tap acts only on the focused card's immediate neighbours; tapping the focused card or one
	/// further away does nothing.
	/// </summary>
	private void OnClickItem(PlayerCharacter playerCharacter, bool withPopup)
	{
		if (nextCharacterItem != null && nextCharacterItem.playerCharacter == playerCharacter)
		{
			OnClickNext();
		}
		else if (previousCharacterItem != null && previousCharacterItem.playerCharacter == playerCharacter)
		{
			OnClickPrevious();
		}
	}

	private void EndPointList()
	{
		if (PlayersController.Instance.CurrentCharacter == null || characterItemShowList.Count == 0)
		{
			return;
		}
		// With no energy left, the current character switches to another bought character that has
		// energy. The loop doesn't stop at the first match, so the last match wins: with A current
		// at 0, B bought with 3 and C bought with 5, C becomes current.
		if (PlayersController.Instance.CurrentCharacter.currentEnergy == 0)
		{
			foreach (CharacterItemShow characterItemShow in characterItemShowList)
			{
				if (characterItemShow.playerCharacter.characterData.workName != PlayersController.Instance.CurrentCharacter.characterData.workName && characterItemShow.playerCharacter.isBouth == 1 && characterItemShow.playerCharacter.currentEnergy > 0 && (LevelStateManager.Instance.IsLevelPassed(characterItemShow.playerCharacter.characterData.levelAvailable) || characterItemShow.playerCharacter.available || characterItemShow.playerCharacter.isBouth == 1))
				{
					PlayersController.Instance.CurrentCharacter = characterItemShow.playerCharacter;
				}
			}
		}
		// Find gives null when no card has the current workName, and CenterOn then returns without
		// doing anything.
		CenterOn(characterItemShowList.Find((CharacterItemShow p) => p.playerCharacter.characterData.workName == PlayersController.Instance.CurrentCharacter.characterData.workName));
	}

	public void OnClickNext()
	{
		if (nextCharacterItem != null)
		{
			CenterOn(nextCharacterItem);
		}
	}

	public void OnClickPrevious()
	{
		if (previousCharacterItem != null)
		{
			CenterOn(previousCharacterItem);
		}
	}

	private void UpdateEnergy()
	{
		foreach (CharacterItemShow characterItemShow in characterItemShowList)
		{
			characterItemShow.UpadteInformnationAboutCh();
		}
	}

	/// <summary>
	/// Highlights the target card, fills the bonus panel and sets the play/buy button for its
	/// character, then records the card's neighbours.
	/// </summary>
	private void UpdateBonusInformation(CharacterItemShow currentTarget)
	{
		if (currentTarget == null || currentTarget.playerCharacter == null)
		{
			return;
		}
		playerCharacter = currentTarget.playerCharacter;
		if (playerCharacter == null || characterItemShowList.Count == 0)
		{
			return;
		}
		foreach (CharacterItemShow characterItemShow in characterItemShowList)
		{
			if (characterItemShow == currentTarget)
			{
				characterItemShow.ActivateBackground(true);
				characterItemShow.ActivateTitle(true);
			}
			else
			{
				characterItemShow.ActivateBackground(false);
				characterItemShow.ActivateTitle(false);
			}
		}
		// An unlocked character shows only its non-zero bonuses, and the background hides when all
		// three are zero. A locked one hides the bonus rows at once and shows the unlock level
		// instead.
		if (LevelStateManager.Instance.IsLevelPassed(playerCharacter.characterData.levelAvailable) || playerCharacter.available || playerCharacter.isBouth == 1)
		{
			EsingObject(bonusLabel.gameObject, false);
			if (playerCharacter.characterData.bonusTime == 0 && playerCharacter.characterData.bonusMoves == 0 && playerCharacter.characterData.bonusMegaJump == 0)
			{
				EsingObject(bonusBackground, false);
			}
			else
			{
				EsingObject(bonusBackground, true);
			}
			if (playerCharacter.characterData.bonusTime == 0)
			{
				EsingObject(bonusTime.transform.parent.gameObject, false);
			}
			else
			{
				EsingObject(bonusTime.transform.parent.gameObject, true);
				bonusTime.text = "+" + playerCharacter.characterData.bonusTime;
			}
			if (playerCharacter.characterData.bonusMoves == 0)
			{
				EsingObject(bonusMove.transform.parent.gameObject, false);
			}
			else
			{
				EsingObject(bonusMove.transform.parent.gameObject, true);
				bonusMove.text = "+" + playerCharacter.characterData.bonusMoves;
			}
			if (playerCharacter.characterData.bonusMegaJump == 0)
			{
				EsingObject(bonusMegajump.transform.parent.gameObject, false);
			}
			else
			{
				EsingObject(bonusMegajump.transform.parent.gameObject, true);
				bonusMegajump.text = "+" + playerCharacter.characterData.bonusMegaJump;
			}
		}
		else
		{
			bonusTime.transform.parent.gameObject.SetActive(false);
			bonusMove.transform.parent.gameObject.SetActive(false);
			bonusMegajump.transform.parent.gameObject.SetActive(false);
			EsingObject(bonusBackground, true);
			EsingObject(bonusLabel.gameObject, true);
			bonusLabel.text = string.Format(Localization.Get("lbl_playerselected_level_unlock"), playerCharacter.characterData.levelAvailable);
		}
		// References to the same characterData mark the focused card as the current character, so
		// the button reads Play.
		if (playerCharacter.characterData == PlayersController.Instance.CurrentCharacter.characterData)
		{
			EsingObject(priceGameobject, false);
			EsingObject(buttonLabel.gameObject, true);
			EsingObject(energyObject, true);
			buttonLabel.text = Localization.Get("btn_play");
			EsingObject(buttonBackgroundSprite.gameObject, false);
			EsingObject(buttonSprite.gameObject, true);
			buttonCollider.enabled = true;
		}
		else if (!LevelStateManager.Instance.IsLevelPassed(playerCharacter.characterData.levelAvailable) && playerCharacter.characterData.workName != "Characte_1")
		{
			EsingObject(priceGameobject, false);
			EsingObject(buttonLabel.gameObject, false);
			EsingObject(buttonBackgroundSprite.gameObject, false);
			EsingObject(buttonSprite.gameObject, false);
			EsingObject(energyObject, false);
			buttonCollider.enabled = false;
		}
		else if (playerCharacter.isBouth == 1)
		{
			EsingObject(priceGameobject, false);
			EsingObject(buttonLabel.gameObject, true);
			buttonLabel.text = Localization.Get("btn_play");
			buttonSprite.spriteName = "button_big_green";
			EsingObject(energyObject, true);
			EsingObject(buttonSprite.gameObject, true);
			EsingObject(buttonBackgroundSprite.gameObject, false);
			buttonCollider.enabled = true;
		}
		else if (playerCharacter.characterData.isFree == 1)
		{
			EsingObject(priceGameobject, false);
			EsingObject(buttonLabel.gameObject, true);
			buttonLabel.text = Localization.Get("btn_buy_playerselected_popup");
			buttonSprite.spriteName = "button_big_green";
			EsingObject(energyObject, true);
			EsingObject(buttonSprite.gameObject, true);
			EsingObject(buttonBackgroundSprite.gameObject, false);
			buttonCollider.enabled = true;
		}
		else
		{
			EsingObject(buttonLabel.gameObject, true);
			buttonLabel.text = Localization.Get("btn_buy_playerselected_popup");
			buttonSprite.spriteName = "button_big_green";
			EsingObject(energyObject, false);
			EsingObject(priceGameobject, true);
			// Only the paid, unbought case shows a store price, looked up by the character's sku.
			priceLabel.text = ShopManager.Instance.GetPriceBySku(playerCharacter.characterData.sku);
			EsingObject(buttonSprite.gameObject, true);
			EsingObject(buttonBackgroundSprite.gameObject, false);
			buttonCollider.enabled = true;
		}
		// Neighbours follow the card's index: with 4 cards and index 2, previous is card 1 and
		// next is card 3; at index 0 there is no previous, and at the last index there is no next.
		indexPlayerCharacter = characterItemShowList.FindIndex((CharacterItemShow p) => p.playerCharacter == playerCharacter);
		if (indexPlayerCharacter != int.MinValue)
		{
			if (indexPlayerCharacter == 0)
			{
				previousCharacterItem = null;
			}
			else
			{
				previousCharacterItem = characterItemShowList[indexPlayerCharacter - 1];
			}
			if (indexPlayerCharacter == characterItemShowList.Count - 1)
			{
				nextCharacterItem = null;
			}
			else
			{
				nextCharacterItem = characterItemShowList[indexPlayerCharacter + 1];
			}
		}
		else
		{
			previousCharacterItem = null;
			nextCharacterItem = null;
		}
		// The bonus table is laid out again after its rows were shown or hidden.
		bonusItem.Reposition();
		playerCharacter = null;
		indexPlayerCharacter = int.MinValue;
	}

	private void ExecuteRecenterItem()
	{
		if (characterItemShowList.Count == 0)
		{
			return;
		}
		Vector3[] worldCorners = mScrollView.panel.worldCorners;
		// Midpoint of opposite corners 0 and 2 of the panel, which is its centre.
		Vector3 panelCenter = (worldCorners[2] + worldCorners[0]) * 0.5f;
		if (characterItemShowList[0].transform == null)
		{
			return;
		}
		float closestDistance = Vector3.Distance(characterItemShowList[0].transform.position, panelCenter);
		CharacterItemShow target = characterItemShowList[0];
		foreach (CharacterItemShow characterItemShow in characterItemShowList)
		{
			// The comparison is strict, so on equal distances the earlier card stays the target.
			if (Vector3.Distance(characterItemShow.transform.position, panelCenter) < closestDistance)
			{
				closestDistance = Vector3.Distance(characterItemShow.transform.position, panelCenter);
				target = characterItemShow;
			}
		}
		CenterOn(target);
	}

	/// <summary>
	/// Focuses the card and refreshes every card's display. The character becomes current only if
	/// unlocked, available or bought, so a locked card can be focused for buying without becoming
	/// current.
	/// </summary>
	private void CenterOn(CharacterItemShow target)
	{
		if (target == null || target.playerCharacter == null || target.playerCharacter.characterData == null)
		{
			return;
		}
		selectCharacter = target.playerCharacter;
		foreach (CharacterItemShow characterItemShow in characterItemShowList)
		{
			characterItemShow.IsFocussed = false;
		}
		target.IsFocussed = true;
		foreach (CharacterItemShow characterItemShow in characterItemShowList)
		{
			characterItemShow.UpdateCharecterItem(characterItemShow.playerCharacter);
		}
		if (LevelStateManager.Instance.IsLevelPassed(target.playerCharacter.characterData.levelAvailable) || target.playerCharacter.available || (target.playerCharacter != null && target.playerCharacter.isBouth == 1))
		{
			PlayersController.Instance.CurrentCharacter = target.playerCharacter;
		}
		UpdateBonusInformation(target);
		if (mScrollView == null || mScrollView.panel == null)
		{
			return;
		}
		Vector3[] worldCorners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (worldCorners[2] + worldCorners[0]) * 0.5f;
		CenterOn(target.transform, panelCenter);
	}

	/// <summary>
	/// Works out the target's offset from the panel centre in the panel's local space and springs
	/// the panel by the opposite amount. For example, target local x 300 and centre local x 100
	/// give to.x = 200, so the panel moves 200 left.
	/// </summary>
	private void CenterOn(Transform target, Vector3 panelCenter)
	{
		if (target != null && mScrollView != null && mScrollView.panel != null)
		{
			Transform cachedTransform = mScrollView.panel.cachedTransform;
			Vector3 targetLocal = cachedTransform.InverseTransformPoint(target.position);
			Vector3 centerLocal = cachedTransform.InverseTransformPoint(panelCenter);
			Vector3 to = targetLocal - centerLocal;
			// Axes the scroll view can't move along are zeroed, so only the scroll direction is
			// corrected.
			if (!mScrollView.canMoveHorizontally)
			{
				to.x = 0f;
			}
			if (!mScrollView.canMoveVertically)
			{
				to.y = 0f;
			}
			to.z = 0f;
			Bounds bounds = mScrollView.bounds;
			Vector3 constrainOffset = mScrollView.Mpanel.CalculateConstrainOffset(bounds.min, bounds.max);
			// Content pushed outside its bounds also gets a spring with strength 113.
			if (constrainOffset.sqrMagnitude > 0.1f)
			{
				SpringPanel.Begin(mScrollView.panel.cachedGameObject, cachedTransform.localPosition - to, 113f).onFinished += SpringPanelFinish;
			}
			if (firstLoad)
			{
				SpringPanel.Begin(mScrollView.panel.cachedGameObject, cachedTransform.localPosition - to, 99f).onFinished += SpringPanelFinish;
				firstLoad = false;
			}
			else
			{
				SpringPanel.Begin(mScrollView.panel.cachedGameObject, cachedTransform.localPosition - to, springStrength).onFinished += SpringPanelFinish;
			}
		}
	}

	private void SpringPanelFinish()
	{
		// Each handler removes itself from the spring that just finished, so handlers don't pile
		// up across Begin calls.
		SpringPanel.current.onFinished -= SpringPanelFinish;
	}

	private void LateUpdate()
	{
		// While the strip coasts after release inside a clipped panel, a large overshoot past its
		// bounds (squared offset above 100000, about 316 units) snaps it to the nearest card.
		if (!mScrollView.Mpressed && mScrollView.Mmomentum.magnitude > 0.0001f && mScrollView.Mpanel.clipping != UIDrawCall.Clipping.None)
		{
			Bounds bounds = mScrollView.bounds;
			Vector3 constrainOffset = mScrollView.Mpanel.CalculateConstrainOffset(bounds.min, bounds.max);
			if (constrainOffset.sqrMagnitude > 100000f)
			{
				ExecuteRecenterItem();
			}
		}
	}

	public void OnClickButton()
	{
		if (PlayersController.Instance.CurrentCharacter != null)
		{
			// Plays if the focused card is the current character; otherwise asks PlayersController
			// to purchase the focused character.
			if (selectCharacter == PlayersController.Instance.CurrentCharacter)
			{
				// For example, 4 energy and a cost of 5 gives -1, which opens the refill popup
				// instead of starting.
				if (EnergySystem.Instance.currentEnergy - levelData.energy < 0)
				{
					EnergySystem.Instance.ShowRefillPopup();
				}
				else
				{
					Messenger.Broadcast("GameStarted");
					PopupStack.Instance.ClosePopup();
					MainViewManager.Instance.OnGameViewEvent(levelData);
				}
			}
			else
			{
				if (selectCharacter == null)
				{
					return;
				}
				PlayersController.Instance.PurchaseCharacterItem(selectCharacter, false);
			}
		}
	}

	public SpringPanel springPanel
	{
		get
		{
			// Cached after the first lookup; if the scroll view has no SpringPanel the lookup
			// repeats on each access.
			if (_springPanel == null)
			{
				_springPanel = mScrollView.gameObject.GetComponent<SpringPanel>();
			}
			return _springPanel;
		}
	}

	/// <summary>
	/// Called when a drag ends. Offsets larger than 0.1 in size snap to the nearest card. Small
	/// nonzero offsets step one card, with negative going to the next card and positive to the
	/// previous.
	/// </summary>
	private void ExecuteRecenterItemWithDirection(float offset)
	{
		if (onMove && springPanel.enabled)
		{
			return;
		}
		onMove = true;
		if (Mathf.Abs(offset) > 0.1f)
		{
			ExecuteRecenterItem();
		}
		else if (offset < 0f && nextCharacterItem != null)
		{
			CenterOn(nextCharacterItem);
		}
		else if (offset > 0f && previousCharacterItem != null)
		{
			CenterOn(previousCharacterItem);
		}
	}

	public void EndMove()
	{
		SoundExtensions.PlayEffect(dragEffect, true);
		onMove = false;
	}

	/// <summary>
	/// Fades target in or out over timeEsing. It returns when target is null, is already in the
	/// requested state, or the popup itself carries a TweenAlpha.
	/// </summary>
	private void EsingObject(GameObject target, bool active)
	{
		if (target == null)
		{
			return;
		}
		TweenAlpha tween = base.transform.GetComponent<TweenAlpha>();
		if (target.activeSelf == active || (tween != null && !tween.enabled))
		{
			return;
		}
		if (tween != null && tween.enabled)
		{
			return;
		}
		if (tween != null)
		{
			UnityEngine.Object.Destroy(tween);
		}
		// Showing activates the object first so its widgets can be faded from their current alpha
		// to 1.
		if (active)
		{
			target.SetActive(active);
			foreach (UIWidget widget in target.GetComponentsInChildren<UIWidget>(true))
			{
				TweenAlpha.Begin(widget.gameObject, timeEsing, 1f);
			}
			return;
		}
		// Hiding waits for the fade to end: the delegate's parameters are filled by position to
		// match OnFinishEasing, with the current parent saved so it can be restored.
		EventDelegate eventDelegate = new EventDelegate(this, "OnFinishEasing");
		eventDelegate.parameters[0].value = target;
		eventDelegate.parameters[1].value = target.transform.parent;
		// The target sits under the popup root while fading and goes back to its saved parent in
		// OnFinishEasing.
		target.transform.parent = base.transform;
		// The finish delegate is added as one-shot, so it fires once and is then removed.
		EventDelegate.Add(TweenAlpha.Begin(target, timeEsing, 0f).onFinished, eventDelegate, true);
		foreach (UIWidget widget in target.GetComponentsInChildren<UIWidget>(true))
		{
			// The target itself already has a fade from the call above, so only its child widgets
			// get one here.
			if (widget.gameObject != target)
			{
				TweenAlpha.Begin(widget.gameObject, timeEsing, 0f);
			}
		}
	}

	private void OnFinishEasing(GameObject target, Transform parent)
	{
		// Restores the parent saved before the fade and then deactivates the object.
		target.transform.parent = parent;
		target.SetActive(false);
	}

	private void SetAlphaTarget(UIWidget[] masWidget, float value)
	{
		if (masWidget.Length == 0)
		{
			return;
		}
	}
}
