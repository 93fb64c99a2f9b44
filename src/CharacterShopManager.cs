/*
 * Builds a scrolling row of character cards, each with an indicator dot, from PlayersController's
 * character list, and keeps one card focused. LoadCharacterList creates a card and a bound dot per
 * character and hooks the scroll view's drag events. UpdateCharacterList later reconciles both
 * lists against the controller by workName. CenterOn(CharacterItemShow) marks the focused card,
 * lights its dot, moves the panel and records previousCharacter and nextCharacter, which short
 * swipes use to step one card. The flags onMove, deniedLateUpdate and isStart decide when
 * drag-driven recentering may run and whether a centering is instant.
 */
using Prime31;
using System.Collections.Generic;
using UnityEngine;

public class CharacterShopManager : MonoBehaviour
{
	public GameObject characterItem;
	public UITable characterList;
	public UIScrollView mScrollView;
	public UITable pointList;
	public GameObject pointItem;
	public AudioSource dragEffect;
	public SpringPanel.OnFinished onFinished;
	protected SpringPanel _springPanel;
	/// <summary>
	/// Set when a drag starts and cleared on the first momentum move; while it is true, LateUpdate
	/// does nothing.
	/// </summary>
	private bool deniedLateUpdate;
	private List<CharacterItemShow> characterItemShowList = new List<CharacterItemShow>();
	/// <summary>
	/// The focused card's neighbours, recomputed by every CenterOn call; each is null at its end of
	/// the list.
	/// </summary>
	private CharacterItemShow previousCharacter;
	private CharacterItemShow nextCharacter;
	private bool onMove = false;
	/// <summary>
	/// int.MinValue marks "no index"; CenterOn fills it and then resets it to this marker.
	/// </summary>
	private int indexCharacterCurrent = int.MinValue;
	/// <summary>
	/// Stays false until the first CenterOn call, and OnEnable resets it, so the first centering
	/// after enabling jumps instead of animating.
	/// </summary>
	private bool isStart;
	public float springStrength = 8f;
	
	protected List<PointItem> pointItemList = new List<PointItem>();

	public void Start()
	{
		LoadCharacterList();
	}

	private void LoadCharacterList()
	{
		// Unity calls OnEnable before Start and both call this method, so the guard stops a second
		// build from duplicating cards.
		if (characterItemShowList.Count > 0)
		{
			return;
		}

		foreach (PlayerCharacter playerCharecter in PlayersController.Instance.playerCharacterList)
		{
			CharacterItemShow item = NGUITools.AddChild(characterList.gameObject, characterItem).GetComponent<CharacterItemShow>();
			characterItemShowList.Add(item);
			item.UpdateCharecterItem(playerCharecter,OnClickItem,OnItemTap);

			PointItem pItem = NGUITools.AddChild(pointList.gameObject, pointItem).GetComponent<PointItem>();
			pointItemList.Add(pItem);
			// Binds the dot to its card and passes CenterOn as its callback.
			pItem.UpdateItem(item, CenterOn);
		}
		characterList.enabled = true;
		characterList.Reposition();
		
		pointList.enabled = true;
		pointList.Reposition();

		if (mScrollView != null)
		{
			// Drag end goes to directional recentering, drag start re-arms via EndMove, momentum
			// clears deniedLateUpdate, and stopping snaps to the nearest card.
			mScrollView.onDragFinishWithDirection += ExecuteRecenterItemWithDirection;
			mScrollView.onDragStarted += EndMove;
			mScrollView.onMomentumMove += OnMoveFinish;
			mScrollView.onStoppedMoving += ExecuteRecenterItem;
		}
	}

	/// <summary>
	/// Runs only when both lists are already built and the controller reports new settings. Cards
	/// and dots are matched by characterData.workName, reused items are re-attached in controller
	/// order, missing ones are created, and leftovers are destroyed.
	/// </summary>
	private void UpdateCharacterList()
	{
		if (characterItemShowList.Count == 0 || pointItemList.Count == 0)
		{
			return;
		}

		if (!PlayersController.Instance.IsLoadNewSettings)
		{
			return;
		}
		
		var newCharacterItemShowList = new List<CharacterItemShow>();
		
		var newPointItemList = new List<PointItem>();	
		
		// Every existing item is first moved out of the tables to this object. Each is then put
		// back under its table only when a character still matches it.
		foreach (CharacterItemShow item in characterItemShowList)
		{
			item.transform.parent = transform;
		}
		
		foreach (PointItem pItem in pointItemList)
		{
			pItem.transform.parent = transform;	
		}
		
		foreach (PlayerCharacter playerCharecter in PlayersController.Instance.playerCharacterList)
		{
			CharacterItemShow currentItem = characterItemShowList.Find(p => p.playerCharacter.characterData.workName == playerCharecter.characterData.workName);
			
			if (currentItem != null)
			{
				
				PointItem currentPointItem = pointItemList.Find(p => p.CharacterItemShow.playerCharacter.characterData.workName == playerCharecter.characterData.workName);

				if (currentPointItem != null)
				{
					// Removing matched entries leaves only stale dots in the old list, and those
					// are destroyed below.
					pointItemList.Remove(currentPointItem);
					currentPointItem.CharacterItemShow = currentItem;
					newPointItemList.Add(currentPointItem);
					currentPointItem.transform.parent = pointList.transform;
					currentPointItem.transform.localPosition = Vector3.zero;
				}
				else
				{
					Debug.LogWarning("Some error inupdate List");
				}
				
				
				
				characterItemShowList.Remove(currentItem);
				// A reused card only receives the new PlayerCharacter object; UpdateCharecterItem
				// is not called again for it.
				currentItem.playerCharacter = playerCharecter;
				newCharacterItemShowList.Add(currentItem);
				currentItem.transform.parent = characterList.transform;
				currentItem.transform.localPosition = Vector3.zero;
			}
			else
			{

				currentItem = NGUITools.AddChild(characterList.gameObject, characterItem).GetComponent<CharacterItemShow>();
				newCharacterItemShowList.Add(currentItem);
				currentItem.UpdateCharecterItem(playerCharecter,OnClickItem,OnItemTap);

				PointItem pItem = NGUITools.AddChild(pointList.gameObject, pointItem).GetComponent<PointItem>();
				newPointItemList.Add(pItem);
				pItem.UpdateItem(currentItem, CenterOn);
			}
		}

		// For example, with old cards A,B,C and a controller list B,C,D, cards B and C are reused,
		// D is created, and A remains here to be destroyed.
		if (characterItemShowList.Count != 0)
		{
			foreach (CharacterItemShow item in characterItemShowList)
			{
				Destroy(item.gameObject);
			}
		}
		
		characterItemShowList.Clear();
		
		characterItemShowList = newCharacterItemShowList;
		
		
		if(pointItemList.Count != 0)
		{
			foreach (PointItem pItem in pointItemList)
			{
				Destroy(pItem.gameObject);
			}
		}
		
		pointItemList.Clear();
		pointItemList = newPointItemList;
		characterList.enabled = true;
		characterList.Reposition();
		
		pointList.enabled = true;
		pointList.Reposition();
	}

	/// <summary>
	/// When the lists are empty, the early return below leaves only the EnergyUpdate listener
	/// registered. Otherwise the lists are reconciled, isStart is reset so the next centering is
	/// instant, and recentering is hooked to the RecenterCharacterOn message and to table
	/// repositioning.
	/// </summary>
	void OnEnable ()
	{
		Messenger.AddListener("EnergyUpdate", UpdateEnergy);
		LoadCharacterList();
		
		if (characterItemShowList.Count == 0 || pointItemList.Count == 0)
		{
			return;
		}		
		
		UpdateCharacterList();
		isStart = false;

		if (!PlayersController.Instance.IsLoadNewSettings)
		{
			OnRecenterByCurrentCharacter();
		}
		
		Messenger.AddListener<PlayerCharacter>("RecenterCharacterOn", OnRecenterByCharacter);
		characterList.onReposition += OnRecenterByCurrentCharacter;
	}

	void OnDisable()
	{
		Messenger.RemoveListener("EnergyUpdate", UpdateEnergy);
		mScrollView.DisableSpring();	
		Messenger.RemoveListener<PlayerCharacter>("RecenterCharacterOn", OnRecenterByCharacter);

		characterList.onReposition -= OnRecenterByCurrentCharacter;
	}

	/// <summary>
	/// With a popup requested, the controller opens the item popup; otherwise it purchases directly
	/// with false.
	/// </summary>
	private void OnClickItem(PlayerCharacter playerCharacter, bool withPurchasePopup)
	{
		if (GameSettings.debugMode)
		{
			Debug.LogWarning("Items click " + playerCharacter.characterData.workName);
		}
		
		if (withPurchasePopup)
		{
            PlayersController.Instance.OpenItemPopup(playerCharacter);
		}
		else
		{
			PlayersController.Instance.PurchaseCharacterItem(playerCharacter, withPurchasePopup);
		}

	}
#region ScrollView
	/// <summary>
	/// The onReposition hook is dropped before centering, so a later table layout will not pull
	/// focus back to the current character while this stays enabled.
	/// </summary>
	public void OnRecenterByCharacter(PlayerCharacter player)
	{
		if (player != null && characterItemShowList.Count != 0)
		{
			var item = characterItemShowList.Find(p => p.playerCharacter.characterData.workName == player.characterData.workName);
			if (item != null)
			{
				if(characterList.onReposition != null)
					characterList.onReposition -= OnRecenterByCurrentCharacter;
				CenterOn(item);
			}
		}
	}
	
	private void OnRecenterByCurrentCharacter()
	{
		if (PlayersController.Instance.CurrentCharacter != null && characterItemShowList.Count != 0)
		{
			CenterOn(characterItemShowList.Find(p => p.playerCharacter.characterData.workName == PlayersController.Instance.CurrentCharacter.characterData.workName));
		}
	}

	/// <summary>
	/// The panel center is the midpoint of worldCorners[0] and [2]. The card with the smallest
	/// world distance to it wins; because the comparison is strict, a tie keeps the earlier card.
	/// </summary>
	public void ExecuteRecenterItem()
	{
		if (characterItemShowList.Count == 0)
		{
			return;
		}

		var corners = mScrollView.panel.worldCorners;
		Vector3 center = (corners[2] + corners[0]) * 0.5f;
				
		float dist = Vector3.Distance(characterItemShowList[0].transform.position, center);
		CharacterItemShow target = characterItemShowList[0];

		foreach (CharacterItemShow item in characterItemShowList)
		{
			if (Vector3.Distance(item.transform.position, center) < dist)
			{
				dist = Vector3.Distance(item.transform.position, center);
				target = item;
			}
		}
		CenterOn(target);
	}

	private void CenterOn(CharacterItemShow target)
	{
		foreach (PointItem pItem in pointItemList)
		{
			pItem.SetActive(false);
		}
		
		// Expects every card to have a matching dot, since Find returns null when none matches.
		pointItemList.Find(p => p.CharacterItemShow == target).SetActive(true);

		foreach (CharacterItemShow item in characterItemShowList)
		{
			item.IsFocussed = false;
		}

		target.IsFocussed = true;

		if (mScrollView != null && mScrollView.panel != null)
		{
			Vector3[] corners = mScrollView.panel.worldCorners;
			Vector3 center =  ( corners[2] + corners[0]) * 0.5f;
			// The first call since enabling places the panel instantly; later calls animate.
			if (!isStart)
			{
				CenterOn(target.transform, center, true);
			}
			else
			{
				CenterOn(target.transform, center);
			}
			isStart = true;
		}
		
		// For example, in a list of four cards, index 0 gives no previous card and next = card 1,
		// while index 3 gives previous = card 2 and no next card.
		indexCharacterCurrent = characterItemShowList.FindIndex(p => p == target); 
		
		if (indexCharacterCurrent !=  int.MinValue)
		{	
			if (indexCharacterCurrent == 0)
			{
				previousCharacter = null;
			}
			else
			{
				previousCharacter = characterItemShowList[indexCharacterCurrent - 1];
			}
			
			if (indexCharacterCurrent == characterItemShowList.Count - 1)
			{
				nextCharacter = null;
			}
			else
			{
				nextCharacter = characterItemShowList[indexCharacterCurrent + 1];
			}
		}
		else
		{
			previousCharacter = null;
			nextCharacter = null;
		}
		
		indexCharacterCurrent = int.MinValue;
	}

	/// <summary>
	/// Ignored while an earlier swipe is still pending (onMove is cleared only at the next drag
	/// start) or while a spring runs. When |offset| &gt; 0.1 the nearest card is chosen. Smaller
	/// swipes step one card: for example, -0.05 moves to nextCharacter and 0.05 to
	/// previousCharacter.
	/// </summary>
	private void ExecuteRecenterItemWithDirection(float offset)
	{	
		if (onMove || (springPanel != null && springPanel.enabled)) 
		{ 
			return; 
		}
		
		onMove = true;

		if(Mathf.Abs(offset*10) > 1 )
		{
			ExecuteRecenterItem();
			return;
		}
		
		if (offset < 0 && nextCharacter !=  null)
		{
			CenterOn(nextCharacter);
		}
		else if (offset > 0 && previousCharacter != null)
		{
			CenterOn(previousCharacter);
		}
		
	}

	/// <summary>
	/// Hooked to drag start: it re-arms directional recentering, plays the drag sound, and blocks
	/// LateUpdate until momentum begins.
	/// </summary>
	public void EndMove()
	{
		onMove = false;
		OnDragStart();
	}
	
	/// <summary>
	/// Selects the character if its level is passed, it is available, or it is bought; otherwise
	/// the drag sound plays instead. An unbought character that is not a neighbour of the focused
	/// card triggers a purchase; anything else is scrolled into focus.
	/// </summary>
	void OnItemTap(PlayerCharacter target)
	{
		if (GameSettings.debugMode)
		{
			Debug.Log("Tap on item");
		}
		
		if (LevelStateManager.Instance.IsLevelPassed(target.characterData.levelAvailable) || target.available || target.isBouth == 1)		
		{	
			PlayersController.Instance.CurrentCharacter = target;
			MusicController.Instance.ButtonSoundPlay(true);
		}
		else
		{
			dragEffect.PlayEffect(true);
		}
		

		if (target.isBouth == 0 && 
		    (nextCharacter == null || target != nextCharacter.playerCharacter) && 
		    (previousCharacter == null || target != previousCharacter.playerCharacter))
		{
			PlayersController.Instance.PurchaseCharacterItem(target, false);
		}
		else
		{
			CenterOn(characterItemShowList.Find(p => p.playerCharacter == target));
		}
		
	}

	/// <summary>
	/// Caches only when the component exists, so a missing SpringPanel is looked up again on each
	/// read.
	/// </summary>
	public SpringPanel springPanel
	{
		get
		{
			if (_springPanel == null && mScrollView != null && mScrollView.gameObject.GetComponent<SpringPanel>() != null)
			{
				_springPanel = mScrollView.gameObject.GetComponent<SpringPanel>();
			}
			return _springPanel;
		}
	}

	/// <summary>
	/// Works like the base version, except the instant path moves the scroll view transform and
	/// shifts clipOffset by the opposite amount. For example, moving the view from x=0 to x=-200
	/// raises clipOffset.x by 200, which keeps the clip window fixed on screen while the content
	/// slides.
	/// </summary>
	protected void CenterOn (Transform target, Vector3 panelCenter, bool withouteffect = false)
	{
		if (target != null && mScrollView != null && mScrollView.panel != null)
		{
			Transform panelTrans = mScrollView.panel.cachedTransform;
			Vector3 toTarget = panelTrans.InverseTransformPoint(target.position);
			Vector3 toCenter = panelTrans.InverseTransformPoint(panelCenter);
			Vector3 totalOffset = toTarget - toCenter;
			
			if (!mScrollView.canMoveHorizontally) totalOffset.x = 0f;
			if (!mScrollView.canMoveVertically) totalOffset.y = 0f;
			totalOffset.z = 0f;
			
			// Constrain the object to be within the clipping area
			Bounds b = mScrollView.bounds;
			Vector3 constraint = mScrollView.Mpanel.CalculateConstrainOffset(b.min, b.max);
			if (constraint.sqrMagnitude > 0.1f)
			{
				Vector3 vector = mScrollView.MTrans.localPosition + constraint;
				vector.x = Mathf.Round(vector.x);
				vector.y = Mathf.Round(vector.y);
				if (withouteffect)
				{
					var prevSVPos = mScrollView.transform.localPosition;
					var toPos = panelTrans.localPosition - totalOffset;
					mScrollView.transform.localPosition = toPos;
					var svShift = toPos - prevSVPos;
					var clipOffset = mScrollView.panel.clipOffset;
					clipOffset.x -= svShift.x;
					clipOffset.y -= svShift.y;
					mScrollView.panel.clipOffset = clipOffset;
				}
				else
				{
					// Out-of-bounds content gets the fixed spring strength of 13.
					SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - totalOffset, 13f).onFinished = onFinished;
				}
				
			}
			else
			{
				if (withouteffect)
				{
					var prevSVPos = mScrollView.transform.localPosition;
					var toPos = panelTrans.localPosition - totalOffset;
					mScrollView.transform.localPosition = toPos;
					var svShift = toPos - prevSVPos;
					var clipOffset = mScrollView.panel.clipOffset;
					clipOffset.x -= svShift.x;
					clipOffset.y -= svShift.y;
					mScrollView.panel.clipOffset = clipOffset;
				}
				else
				{
					SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - totalOffset, springStrength).onFinished = onFinished;
				}
			}
		}
	}

	private void OnDragStart()
	{
		dragEffect.PlayEffect(true);
		
		deniedLateUpdate = true;
	}
	
	private void OnMoveFinish()
	{
		deniedLateUpdate = false;
	}
	
	void LateUpdate()
	{
		// Beyond the base checks, this returns while the view is pressed, between drag start and
		// momentum, and before the first centering.
		if (mScrollView == null || (_springPanel != null && _springPanel.enabled) || mScrollView.Mpressed 
		    || deniedLateUpdate || !isStart)
		{
			return;
		}	
		
		if (!mScrollView.Mpressed)
		{
			if (mScrollView.Mmomentum.magnitude > 0.0001f)
			{
				if (mScrollView.Mpanel.clipping != UIDrawCall.Clipping.None)
				{
					Bounds b = mScrollView.bounds;
					Vector3 constraint = mScrollView.Mpanel.CalculateConstrainOffset(b.min, b.max);
					if (constraint.sqrMagnitude > 0.1f)
					{
						ExecuteRecenterItem();
					}
				}
			}
		}
	}
#endregion	
	/// <summary>
	/// Runs on each EnergyUpdate message and refreshes every card's displayed information.
	/// </summary>
	private void UpdateEnergy()
	{
		foreach(var ch in characterItemShowList)
		{
			ch.UpadteInformnationAboutCh();
		}
	}
}
