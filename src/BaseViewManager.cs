/*
 * Switches which of several view GameObjects is shown, either fading them with alpha tweens or
 * swapping them at once. ShowView is the entry point. It drops calls while a fade is running,
 * shows the incoming view and hides the outgoing one, records the previous and current views, and
 * links the incoming view's prev for back navigation. Start, and every enable after it, hides all
 * views and then shows either defaultView or a one-shot override set by SetSubviews. Subclasses
 * supply GetSubView for nested navigation, extend DisableViews and react in OnViewChanged.
 */
using UnityEngine;

public class BaseViewManager : MonoBehaviour
{
	/// <summary>
	/// Length in seconds of both the fade-in and the fade-out tween.
	/// </summary>
	private static float viewFadeDuration = 0.2f;
	public GameObject defaultView;
    protected bool mStarted = false;

    /// <summary>
    /// One-shot default view set by SetSubviews on a nested manager. It is used and cleared the
    /// next time that manager starts or is enabled.
    /// </summary>
    private GameObject _tmpDefaultView;

    public GameObject previousView { get; private set; }
	public GameObject currentView { get; private set; }
	/// <summary>
	/// True while a faded show is running. ShowView ignores every request until _OnShowViewFinished
	/// clears it.
	/// </summary>
	public bool IsViewChanging { get; private set; }

	protected virtual void Start()
	{
        mStarted = true;
        DisableViews();
		// The first view appears without a fade, and the override is cleared after one use.
		ShowView(( _tmpDefaultView == null ? defaultView : _tmpDefaultView), false);
		_tmpDefaultView = null;
	}
	
	protected virtual void OnEnable()
	{
		previousView = null;
		currentView = null;

        // Before Start has run, Start does the initial show itself, so the reset is skipped here
        // to avoid doing it twice.
        if (mStarted)
        {
            DisableViews();
            ShowView(( _tmpDefaultView == null ? defaultView : _tmpDefaultView), false);
            _tmpDefaultView = null;
        }
	}
	
	protected virtual void OnDisable()
	{
		DisableViews();
		IsViewChanging = false;
		previousView = null;
		currentView = null;
	}

	protected virtual GameObject GetSubView(System.Enum subView)
	{
		return null;
	}

    /// <summary>
    /// Walks a path of enum keys down nested managers. subviews[index] picks, through
    /// view.GetSubView, the view this manager should open first, and if that view is itself a
    /// manager the walk continues with index + 1. Example: keys {A, B} set manager M's default to
    /// M.GetSubView(A), then set that child's default to child.GetSubView(B). The walk stops at a
    /// null manager, at the end of the array, or when GetSubView returns null.
    /// </summary>
    void SetSubviews(BaseViewManager view, System.Enum[] subviews, int index)
    {
        if (view == null || subviews == null || subviews.Length <= index)
        {
            return;
        }

        GameObject defView = view.GetSubView(subviews[index]);
        if (defView == null)
        {
            return;
        }
        view._tmpDefaultView = defView;

        BaseViewManager viewManager = defView.GetComponent<BaseViewManager>();
        if (viewManager != null)
        {
            viewManager.SetSubviews(viewManager, subviews, index + 1);
        }
    }

	protected virtual void DisableViews()
	{
		HideView(currentView);
	}

	/// <summary>
	/// The change is instant when the current view is the main manager's levels view; otherwise it
	/// fades.
	/// </summary>
	public void ShowView(GameObject viewObject)
	{
        if (currentView != null && currentView == MainViewManager.Instance.levelsView)
            ShowView(viewObject, false);
        else
            ShowView(viewObject, true);
    }

    /// <summary>
    /// Prepares the nested default views of viewObject before showing it with a fade, so they are
    /// in place when its manager next runs Start or OnEnable.
    /// </summary>
    public void ShowView(GameObject viewObject, params System.Enum[] subviews)
    {
        BaseViewManager viewManager = viewObject.GetComponent<BaseViewManager>();
        SetSubviews(viewManager, subviews, 0);

        ShowView(viewObject, true);
    }

	public void ShowView(GameObject viewObject, bool fadeView)
	{
		ShowView(viewObject, fadeView, true);
	}

	public void ShowView(GameObject viewObject, bool fadeView, bool hidePrevious)
	{
		// A call made during a fade is dropped, not queued. Showing the view that is already
		// current does nothing.
		if (IsViewChanging) return;
		if (viewObject == null || viewObject == currentView) return;
		
		if (fadeView)
		{
			IsViewChanging = true;
			_ShowGameObjectTween(viewObject);
			// With hidePrevious false the old view stays active underneath the new one.
			if (currentView != null && hidePrevious)
			{
				_HideGameObjectTween(currentView);
			}
		}
		else 
		{
			// Instant path: the show and hide completions run right away instead of waiting for
			// tweens.
			IsViewChanging = false;
			_OnShowViewFinished(viewObject);
			if (currentView != null && hidePrevious)
			{
				_OnHideViewFinished(currentView);
			}
		}

        BaseView prevView = null;
        if (currentView != null) {
            prevView = currentView.GetComponent<BaseView>();
        }
        BaseView view = viewObject.GetComponent<BaseView>();
        // The new view remembers the view it replaced, unless that view's own prev already points
        // to the new view. Going back from B (prev A) to A therefore leaves A.prev alone instead
        // of setting it to B and creating a loop.
        if (view != null && prevView != null && prevView.prev != viewObject)
        {
            view.prev = currentView;
        }

        // previousView and currentView update immediately, even while the fade is still running.
        previousView = currentView;
        currentView = viewObject;

        OnViewChanged();
    }

	private void _OnHideViewFinished(UITweener tween)
	{
		_OnHideViewFinished (tween.gameObject);
	}
	
	/// <summary>
	/// Returns a hidden view to its resting state: panel alpha 0, tween stopped, object inactive,
	/// so the next show starts from transparent. The object must carry a UIPanel.
	/// </summary>
	private void _OnHideViewFinished(GameObject viewObject)
	{
		// reset view
		UIPanel panel = viewObject.GetComponent<UIPanel>();
		panel.alpha = 0.0f;

		TweenAlpha tween = viewObject.GetComponent<TweenAlpha>();
		if (tween != null)
		{
			tween.enabled = false;
		}
        viewObject.SetActive(false);
    }

	private void _HideGameObjectTween(GameObject obj)
	{
        // An inactive view is already hidden, so no tween or completion runs for it.
        if (!obj.activeInHierarchy)
        {
            return;
        }

		TweenAlpha tween = TweenAlpha.Begin(obj, viewFadeDuration, 0.0f);
		tween.method = UITweener.Method.EaseOut;
		// While the tween is running, completion waits for its onFinished event, added as a
		// one-shot callback. Otherwise the hide is finished at once.
		if (tween.enabled)
		{
			EventDelegate.Add(tween.onFinished, delegate()
			                  {
				_OnHideViewFinished(tween);
			}, true);
		}
		else 
		{
			_OnHideViewFinished(tween);
		}
	}

    public void HideObject(GameObject obj)
    {
        _HideGameObjectTween(obj);
    }

    private void _OnShowViewFinished(UITweener tween)
	{
		_OnShowViewFinished(tween.gameObject);
	}

	/// <summary>
	/// Final state of a shown view: alpha tween value forced to 1, object active, and
	/// IsViewChanging cleared, which lets ShowView accept requests again.
	/// </summary>
	private void _OnShowViewFinished(GameObject viewObject)
	{
		TweenAlpha tween = viewObject.GetComponent<TweenAlpha>();
		if (tween != null)
		{
			tween.value = 1.0f;
		}
		viewObject.SetActive(true);
		
		IsViewChanging = false;
	}
	
	private void _ShowGameObjectTween(GameObject obj)
	{
		obj.SetActive(true);
		UIPanel panel = obj.GetComponent<UIPanel>();
		panel.alpha = 0.01f;
		
		TweenAlpha tween = TweenAlpha.Begin(obj, viewFadeDuration, 1.0f);
		tween.method = UITweener.Method.EaseIn;
		// Same deferral as the hide path; a tween that is not running finishes the show
		// immediately.
		if (tween.enabled)
		{
			EventDelegate.Add(tween.onFinished, delegate()
			                  {
				_OnShowViewFinished(tween);
			}, true);
		}
		else 
		{
			_OnShowViewFinished(tween);
		}
	}

	/// <summary>
	/// Deactivates the object and then rolls currentView back to previousView. The rollback happens
	/// on every call, whichever object is passed.
	/// </summary>
	protected void HideView(GameObject viewObject)
	{
		if (viewObject != null)
		{
			viewObject.SetActive(false);
		}
        
        currentView = previousView;
    }
	
	protected virtual void OnViewChanged()
	{
	}
}
