/*
 * Builds a scrolling carousel of ship items, with one indicator point per ship, from
 * ShipsController.Instance.shipList, and keeps one item centered in the scroll view. The items are
 * created once; on enable, UpdataShipList reorders them when ShipsController reports new settings,
 * reusing views matched by shipData.workName. Drag events from the scroll view, item taps, point
 * taps and the RecenterShipOn message all pick a target and go through CenterOn. CenterOn lights
 * the matching point, moves the panel and records the neighbouring items used by short swipes. The
 * isStart flag makes the first centering after each enable jump instantly, while later ones
 * animate with a spring.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipShopManager : MonoBehaviour
{
	public GameObject shipItem;
	public UITable shipList;
	public AudioSource dragEffect;
	/// <summary>
	/// Ship views and points are added in the same order, and each point holds a reference to its
	/// view; CenterOn finds the point through that reference.
	/// </summary>
	private List<ShipItemShow> shipItemShowList = new List<ShipItemShow>();
	
	/// <summary>
	/// Neighbours of the last centered item, or null at either end of the list; a short swipe moves
	/// to one of them.
	/// </summary>
	private ShipItemShow previousShip;
	private ShipItemShow nextShip;
	/// <summary>
	/// Set when a drag-finish event is handled and cleared on the next drag start, so each drag
	/// produces at most one directional recenter.
	/// </summary>
	private bool onMove = false;
	
	
	/// <summary>
	/// False until the first CenterOn that finds a panel; that first centering is applied
	/// instantly. OnEnable resets it.
	/// </summary>
	private bool isStart = false;
	
	
	/// <summary>
	/// Last item passed to CenterOn; OnItemTap compares against it to choose between buying and
	/// just scrolling to the item.
	/// </summary>
	private ShipItemShow centeredOn = null;
	
	
	public UIScrollView mScrollView;
	public SpringPanel.OnFinished onFinished;
	protected SpringPanel _springPanel;
	
	public GameObject pointItem;
	public UITable pointList;
	protected List<PointItem> pointItemList = new List<PointItem>();
    private int indexShipCurrent = int.MinValue;
    public float springStrength = 8f;
    /// <summary>
    /// True from drag start until the momentum-move event; LateUpdate does nothing while it is set.
    /// </summary>
    private bool deniedLateUpdate = false;

    // Use this for initialization
    public void Start ()
	{
		LoadShipList();
    }


    private void OnEnable()
    {
        // Unity calls OnEnable before Start, so the first build happens here and the call in Start
        // returns early once ships exist.
        LoadShipList();
        if (shipItemShowList.Count == 0 || pointItemList.Count == 0)
        {
            return;
        }
        UpdataShipList();
        isStart = false;

        // With new settings reported, centering here is skipped and is left to the onReposition
        // handler subscribed below or to a RecenterShipOn message.
        if ( !ShipsController.Instance.IsLoadNewSettings)
        {
            OnRecenterByCurrentShip();
        }            
        Messenger.AddListener<Ship>("RecenterShipOn", OnRecenterByShip);
        shipList.onReposition += OnRecenterByCurrentShip;
	}

    private void OnDisable()
    {
        if (mScrollView != null)
        {
            mScrollView.DisableSpring();
        }
        Messenger.RemoveListener<Ship>("RecenterShipOn", OnRecenterByShip);
        shipList.onReposition -= OnRecenterByCurrentShip;
    }

	private void LoadShipList()
	{
        if (ShipsController.Instance == null && GameSettings.debugMode)
		{
			Debug.LogWarning("ShipController is missing");
	 	}
        
        // This guard means the views are built only once; later changes to the ship list go
        // through UpdataShipList.
        if (shipItemShowList.Count > 0)
        {
            return;
        }
        foreach (var ship in ShipsController.Instance.shipList)
        {
            // Each ship gets a view and a point; the point is bound to the view and to CenterOn,
            // so tapping the point centers its ship.
            GameObject item = NGUITools.AddChild(shipList.gameObject, shipItem);
            ShipItemShow shipIS = item.GetComponent<ShipItemShow>();
            shipItemShowList.Add(shipIS);
            shipIS.UpdateShipItem(ship, OnItemTap, OnItemTap);
            GameObject pointGO = NGUITools.AddChild(pointList.gameObject, pointItem);
            PointItem point = pointGO.GetComponent<PointItem>();
            pointItemList.Add(point);
            point.UpdateItem(shipIS, CenterOn);
        }
        // Enabling and repositioning the tables lays out the children just added.
        shipList.enabled = true;
        shipList.Reposition();
        pointList.enabled = true;
        pointList.Reposition();
        // Because of the early return above, these scroll view handlers are attached only on the
        // first build.
        if (mScrollView != null)
        {
            mScrollView.onDragFinishWithDirection += ExecuteRecenterItemWithDirection;
            mScrollView.onDragStarted += EndMove;
            mScrollView.onMomentumMove += OnMoveFinish;
            mScrollView.onStoppedMoving += ExecuteRecenterItem;
        }
    }

    private void UpdataShipList()
    {
        if (shipItemShowList.Count == 0 || pointItemList.Count == 0)
        {
            return;
        }
        // Rebuilding happens only when ShipsController reports newly loaded settings.
        if (!ShipsController.Instance.IsLoadNewSettings)
        {
            return;
        }
        List<ShipItemShow> newShipShowList = new List<ShipItemShow>();
        List<PointItem> newPointList = new List<PointItem>();
        // Moving every existing view and point under this object takes them out of the tables, so
        // reparenting them below in shipList order makes the tables lay them out in that new
        // order.
        foreach (var itemShow in shipItemShowList)
        {
            itemShow.transform.parent = transform;
        }
        foreach (var pointItem in pointItemList)
        {
            pointItem.transform.parent = transform;
        }

        foreach (var ship in ShipsController.Instance.shipList)
        {
            // Views are matched by workName. Example: old order A, B, C and new list C, A, D gives
            // C and A reused in that order, D created, and B left in the old list and destroyed
            // below.
            ShipItemShow shipItemShow = shipItemShowList.Find(p => p.shipItem.shipData.workName == ship.shipData.workName); 
            if (shipItemShow != null)
            {

                PointItem pointItem = pointItemList.Find(p => p.shipItemShow.shipItem.shipData.workName == ship.shipData.workName);
                if (pointItem != null)
                {
                    // Each matched entry is removed from the old list, so only ships that are no
                    // longer present remain there afterwards.
                    pointItemList.Remove(pointItem);
                    pointItem.shipItemShow = shipItemShow;
                    newPointList.Add(pointItem);
                    pointItem.transform.parent = pointList.transform;
                    pointItem.transform.localPosition = Vector3.zero; 

                }
                else
                {
                    Debug.LogWarning("Some error inupdate List");
                }
                shipItemShowList.Remove(shipItemShow);
                shipItemShow.shipItem = ship;
                newShipShowList.Add(shipItemShow);
                shipItemShow.transform.parent = shipList.transform;
                shipItemShow.transform.localPosition = Vector3.zero;
            }
            else
            {
                GameObject item = NGUITools.AddChild(shipList.gameObject, shipItem);
                shipItemShow = item.GetComponent<ShipItemShow>();
                newShipShowList.Add(shipItemShow);
                shipItemShow.UpdateShipItem(ship, OnItemTap, OnItemTap);

                GameObject pointGO = NGUITools.AddChild(pointList.gameObject, pointItem);
                PointItem point = pointGO.GetComponent<PointItem>();
                newPointList.Add(point);
                point.UpdateItem(shipItemShow, CenterOn);
            }
        }  
        // Whatever is still in the old lists belongs to ships missing from the new shipList.
        if (shipItemShowList.Count != 0)
        {
            foreach (var itemShow in shipItemShowList)
            {
                Destroy(itemShow.gameObject);
            }
        }
        shipItemShowList.Clear();
        shipItemShowList = newShipShowList;

        if (pointItemList.Count != 0)
        {
            foreach (var itemPoint in pointItemList)
            {
                Destroy(itemPoint.gameObject);
            }
        }
        pointItemList.Clear();
        pointItemList = newPointList;
 
        
        shipList.enabled = true;
        shipList.Reposition();
        pointList.enabled = true;
        pointList.Reposition();
    }

    private void OnClickShipItem(ShipItemShow itemShip)
	{
		if (GameSettings.debugMode)
		{
			Debug.LogWarning("Ship click " + itemShip.shipItem.shipData.workName);
		}
		// The purchase itself is handled by ShipsController.
		ShipsController.Instance.PurchaseShipItem(itemShip.shipItem);

	}

 	private void CenterOn(ShipItemShow shipTarget)
	{
    	centeredOn = shipTarget;
    	foreach (var point in pointItemList)
    	{
    		point.SetActive(false);
    	}
    	pointItemList.Find(p => p.shipItemShow == shipTarget).SetActive(true);
        if (mScrollView != null && mScrollView.panel != null)
        {
            Vector3[] corners = mScrollView.panel.worldCorners;
            // The midpoint of the bottom-left (index 0) and top-right (index 2) world corners of
            // the NGUI panel; for example (-2,-1,0) and (2,1,0) give (0,0,0).
            Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
            // The first centering since enable jumps without animation; every later one uses the
            // spring.
            if (!isStart)
            {
                CenterOn(shipTarget.transform, panelCenter, true);
            }
            else
            {
                CenterOn(shipTarget.transform, panelCenter, false);
            }
            isStart = true;
        }
        // Neighbours come from the list index: with three items, centering index 0 gives previous
        // null and next item 1, and centering index 2 gives next null.
        indexShipCurrent = shipItemShowList.FindIndex(p => p == shipTarget);

        if (indexShipCurrent != int.MinValue)
        {
            if (indexShipCurrent == 0)
            {
                previousShip = null;
            }
            else
            {
                previousShip = shipItemShowList[indexShipCurrent-1];   
            }  
            if (indexShipCurrent == (shipItemShowList.Count-1))
            {
                nextShip = null;
            }
            else
            {
                nextShip = shipItemShowList[indexShipCurrent+1];
            }
        }
        else
        {
            previousShip = null;
            nextShip = null;
        }
        indexShipCurrent = int.MinValue;
    }


	public void OnRecenterByShip(Ship ship)
	{
		if(ship == null || shipItemShowList.Count == 0)
		{
			return;
		}

        // Ships are matched by workName, so a different Ship instance with the same workName still
        // finds its view.
        ShipItemShow target = shipItemShowList.Find(p => p.shipItem.shipData.workName == ship.shipData.workName);
        if(target != null)
		{
            // Unsubscribing means later table repositions no longer snap back to the current ship
            // after an explicit recenter.
            if (shipList.onReposition != null)
            {
                shipList.onReposition -= OnRecenterByCurrentShip;
            }
            CenterOn(target);
		}
	}

	private void OnRecenterByCurrentShip()
	{
		if(null != ShipsController.Instance.CurrentShip
		   && shipItemShowList.Count >0)
		{

            ShipItemShow target = shipItemShowList.Find(p => p.shipItem.shipData.workName == ShipsController.Instance.CurrentShip.shipData.workName);
			CenterOn(target);
		}
	}

	/// <summary>
	/// Snaps to the item whose world position is nearest the panel center; because the comparison
	/// is strict, a tie keeps the earlier item.
	/// </summary>
	public void ExecuteRecenterItem()
	{
		if (shipItemShowList.Count == 0)
		{
			return;
		}
		Vector3[] corners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		float distance = Vector3.Distance(shipItemShowList[0].transform.position, panelCenter);
		ShipItemShow target = shipItemShowList[0];
		foreach(var item in shipItemShowList)
		{
			if (Vector3.Distance(item.transform.position, panelCenter) < distance)
			{
                distance = Vector3.Distance(item.transform.position, panelCenter);
                target = item;
			}
		}
		CenterOn(target);
	} 

	private void ExecuteRecenterItemWithDirection(float offset)
	{

		// Ignored if this drag was already handled or a spring animation is still running.
		if (onMove || (springPanel != null && springPanel.enabled))
		{
			return;
		}
		onMove = true;

		// An offset with magnitude above 0.1 snaps to the nearest item. A smaller nonzero offset
		// steps by one: negative goes to the next ship, positive to the previous. For example,
		// -0.05 gives 0.5, which is not above 1, so the next ship is centered; 0.3 gives 3, so the
		// nearest item is chosen.
		if (Mathf.Abs(offset*10) > 1f) 
		{
			ExecuteRecenterItem();
			return;
		}

		if(offset < 0 && null != nextShip)
		{
			CenterOn(nextShip);
		}
		else if(offset > 0 && null != previousShip)
		{
			CenterOn(previousShip);
		}
	}

    /// <summary>
    /// Called on drag start; clears onMove so the coming drag-finish is handled, and blocks
    /// LateUpdate.
    /// </summary>
    public void EndMove()
    {
        onMove = false;
        OnDragStart();
	}

	private void OnItemTap(ShipItemShow target)
	{
		if (GameSettings.debugMode)
		{
			Debug.Log("Tap on ship item");
		}
		// For a ship with isBought equal to 0, tapping an item that is not centered only plays the
		// drag sound and centers it; tapping the centered one starts a purchase. Any other
		// isBought value makes the ship current.
		if (0 == target.shipItem.isBought)
		{
			if(target != centeredOn)
			{
				SoundExtensions.PlayEffect(dragEffect, true);
			}
			else
			{
				MusicController.Instance.ButtonSoundPlay(true);
				OnClickShipItem(target);           
			}
		}
		else
		{
			MusicController.Instance.ButtonSoundPlay(true);
			ShipsController.Instance.CurrentShip = target.shipItem;
		}
       CenterOn(shipItemShowList.Find(p => p == target));
	}

    /// <summary>
    /// Looked up lazily from the scroll view object and cached; it stays null until a SpringPanel
    /// exists there.
    /// </summary>
    public SpringPanel springPanel
    {
        get
        {
            if (_springPanel == null)
            {
                _springPanel = mScrollView.gameObject.GetComponent<SpringPanel>();
            }
            return _springPanel;
        }
    }

    /// <summary>
    /// Computes cv, the target's offset from the panel center in panel-local space, with axes the
    /// scroll view cannot move and z zeroed, then moves the panel to its position minus cv.
    /// Example: a target 120 units right of center gives cv.x = 120, so the panel moves 120 units
    /// left.
    /// </summary>
    protected void CenterOn(Transform target, Vector3 panelCenter, bool withouteffect = false)
    {
        if (target != null && mScrollView != null && mScrollView.panel != null)
        {
            Transform panelTrans = mScrollView.panel.cachedTransform;

            // First we need to figure out where the element being centered is located
            // within the panel's local coordinates, because we'll want to reconstrain the view
            // to the bounds of the panel after we're done.
            Vector3 localOffset = panelTrans.InverseTransformPoint(target.position);
            Vector3 localCenter = panelTrans.InverseTransformPoint(panelCenter);

            // Next, we need to calculate the necessary delta with which to offset the panel
            // after it has been constrained according to the drag amount, momentum, or both.
            Vector3 cv = localOffset - localCenter;

            // Constrain the UIPanel to its bounds.
            if (!mScrollView.canMoveHorizontally) cv.x = 0f;
            if (!mScrollView.canMoveVertically) cv.y = 0f;
            cv.z = 0;

            // Check to see if the panel's constraints allow space for the distance to be greater than 0.
            Bounds b = mScrollView.bounds;
            Vector3 constrainOffset = mScrollView.Mpanel.CalculateConstrainOffset(b.min, b.max);
            // The out-of-bounds branch differs only in using a fixed spring strength of 13 instead
            // of springStrength.
            if (constrainOffset.sqrMagnitude > 0.1f)
            {
                Vector3 target3 = mScrollView.MTrans.localPosition + constrainOffset;

                target3.x = Mathf.Round(target3.x);
                target3.y = Mathf.Round(target3.y);

                if (withouteffect)
                {
                    Vector3 from = mScrollView.transform.localPosition;

                    // In the instant case the clip offset is shifted by the opposite of the
                    // motion, so the clipped area stays fixed on screen while the content moves.
                    mScrollView.transform.localPosition = panelTrans.localPosition - cv;

                    Vector3 to = mScrollView.transform.localPosition;
                    Vector3 motion = to - from;
                    Vector2 co = mScrollView.panel.clipOffset;
                    co.x -= motion.x;
                    co.y -= motion.y;
                    mScrollView.panel.clipOffset = co;
                }
                else
                {
                    // NGUI's SpringPanel.Begin animates the panel toward the given position and
                    // reports completion through onFinished.
                    SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - cv, 13f).onFinished = onFinished;
                }
            }
            else
            {
                if (withouteffect)
                {
                    Vector3 from = mScrollView.transform.localPosition;

                    mScrollView.transform.localPosition = panelTrans.localPosition - cv;

                    Vector3 to = mScrollView.transform.localPosition;
                    Vector3 motion = to - from;
                    Vector2 co = mScrollView.panel.clipOffset;
                    co.x -= motion.x;
                    co.y -= motion.y;
                    mScrollView.panel.clipOffset = co;
                }
                else
                {
                    SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - cv, springStrength).onFinished = onFinished;
                }
            }
        }
    }

    private void OnDragStart()
    {
        SoundExtensions.PlayEffect(dragEffect, true);
        deniedLateUpdate = true;
    }

    private void OnMoveFinish()
    {
        deniedLateUpdate = false;
    }

    private void LateUpdate()
    {
        // Skips the step while a spring is running, the view is pressed, a drag is blocking it, or
        // no centering has happened since enable.
        if ((mScrollView == null) || ((_springPanel != null) && _springPanel.enabled || mScrollView.Mpressed || deniedLateUpdate || !isStart))
        {
            return;
        }
            else if (!mScrollView.Mpressed)
            {
                // While momentum carries the content beyond its bounds, this snaps to the nearest
                // item.
                if (mScrollView.Mmomentum.magnitude > 0.0001f && mScrollView.Mpanel.clipping != UIDrawCall.Clipping.None)
                {
                    Bounds b = mScrollView.bounds;
                    Vector3 constrainOffset = mScrollView.Mpanel.CalculateConstrainOffset(b.min, b.max);
                    if (constrainOffset.sqrMagnitude > 0.1f)
                    {
                        ExecuteRecenterItem();
                    }
                }
            }
    }
}
