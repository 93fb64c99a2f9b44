/*
 * Snaps an NGUI scroll panel so that a chosen transform lands on a given panel point, either
 * instantly or through a SpringPanel animation. Each frame, LateUpdate checks whether released
 * momentum has pushed the content past its clipping bounds. If it has, LateUpdate calls
 * ExecuteRecenterItem, which is empty here and meant to be overridden. The springPanel getter
 * finds the SpringPanel on the scroll view's object and caches it for later reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseShopUIManager : MonoBehaviour 
{
	public UIScrollView mScrollView;
	public UITable pointList;
	public GameObject pointItem;
	public SpringPanel.OnFinished onFinished;
	
	protected List<PointItem> pointItemList = new List<PointItem>();

	protected SpringPanel _springPanel;
	/// <summary>
	/// In this class only this getter fills _springPanel, so LateUpdate's direct read of the field
	/// stays null until something has read this property.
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

	public float springStrength = 8f;
	/// <summary>
	/// Moves both points into panel-local space and uses their difference as the shift. For
	/// example, a target at local x=300 and a center at x=100 give an offset of 200, so the panel
	/// moves to x-200 and the target lands on the center. Axes the view cannot scroll on, and z,
	/// are zeroed.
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
			// While the content is out of bounds by more than about 0.32 units, the spring uses a
			// fixed strength of 13 instead of springStrength.
			if (constraint.sqrMagnitude > 0.1f)
			{
				Vector3 vector = mScrollView.MTrans.localPosition + constraint;
				vector.x = Mathf.Round(vector.x);
				vector.y = Mathf.Round(vector.y);
				if (withouteffect)
				{
					mScrollView.panel.cachedGameObject.transform.localPosition = panelTrans.localPosition - totalOffset;
				}
				else
				{
					SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - totalOffset, 13f).onFinished = onFinished;
				}

			}
			else
			{
				if (withouteffect)
				{
					mScrollView.panel.cachedGameObject.transform.localPosition = panelTrans.localPosition - totalOffset;
				}
				else
				{
					SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - totalOffset, springStrength).onFinished = onFinished;
				}
			}
		}
	}

	void LateUpdate()
	{
		// Since && binds tighter than ||, this returns when there is no scroll view or while a
		// cached spring is still animating.
		if (mScrollView == null || _springPanel != null && _springPanel.enabled)
			return;

		if (!mScrollView.Mpressed)
		{
			// Recentering is triggered only after release, while momentum remains, on a clipped
			// panel whose content lies outside the clip area.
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

	public virtual void ExecuteRecenterItem()
	{

	}
}
