using UnityEngine;

public class InfoView : BaseView 
{
    public bool allowShopView = true;

    public void OnCloseInfoEvent()
    {
        if (!allowShopView)
        {
            MainViewManager.Instance.HideView(gameObject);
            HUD.Instance.OnQuitLevelEvent();
        }
        else
        {
            MainViewManager.Instance.OnPreviousViewButton();
        }
    }

    public void OnRefreshPrefsEvent()
    {
        BaseObject.RefreshPopupPrefs();
        IAPAlertTrigger.ClearHistory();
    }

    public void OnShopViewEvent()
    {
        if (allowShopView)
        {
            MainViewManager.Instance.OnShopViewEvent();
        }
    }

    private void FitBackground(UIWidget widget){
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(widget.transform);
        UIWidget background = widget.gameObject.GetComponent<UIWidget>();
        background.width = (int)bounds.size.x;
        background.height = (int)bounds.size.y;
    }
	
	#if NGUI_2_7_0_OR_NEWER
	public void ClearTable(UITable table)
	{
		while (table.transform.childCount > 0)
		{
		    var child = table.transform.GetChild(0);
            child.parent = null;
            NGUITools.Destroy(child.gameObject);
		}
	}
	#endif
	
	protected override void OnDisable()
	{
		base.OnDisable();
        allowShopView = true;
	}
}
