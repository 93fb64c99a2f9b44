/*
 * Runs up to three shop tabs as a radio group: each tab reports its click back here, and one tab's
 * target is shown at a time. The tab list is built lazily, from Start or from the first OnCickTabs
 * call, and the first non-null tab is selected then. Optional repositioning sizes the grid cells
 * so the tabs share the screen width.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopTabManager : MonoBehaviour
{
  public TabItem charactersItemTab;
  public TabItem shipItemTab;
  public TabItem otherItemTab;

  public bool useRepositionForTabs;
  public UIGrid gridTabs;

  private List<TabItem> tabItemsList = new List<TabItem>();

  //Show tabs when viwe open
  public void OnViewOpen()
  {
    // If the characters tab is already showing when the view opens, the manager goes back to the
    // previous view instead, so opening acts as a toggle.
    if (charactersItemTab.tabTarget.activeSelf)
    {
      MainViewManager.Instance.OnPreviousViewButton();
    }
    else
    {
      OnCickTabs(charactersItemTab);
    }
  }

  public void Start()
  {
    if (tabItemsList.Count == 0) StartShopTabs();
    if (useRepositionForTabs)
    {
      RepositionTabsItem();
    }
  }


  // Activate TabManager
  private void StartShopTabs()
  {
    if (charactersItemTab != null)
    {
      tabItemsList.Add(charactersItemTab);
      charactersItemTab.RegisterCallBack(OnCickTabs);
    }

    if (shipItemTab != null)
    {
      tabItemsList.Add(shipItemTab);
      shipItemTab.RegisterCallBack(OnCickTabs);
    }

    if (otherItemTab != null)
    {
      tabItemsList.Add(otherItemTab);
      otherItemTab.RegisterCallBack(OnCickTabs);
    }

    if (tabItemsList.Count != 0)
    {
      OnCickTabs(tabItemsList[0]);
    }

    if (GameSettings.debugMode)
    {
      Debug.Log("TabItemList created");
    }
  }

  public void OnCickTabs(TabItem itemTab)
  {
    if (tabItemsList.Count == 0)
    {
      StartShopTabs();
    }

    foreach (var item in tabItemsList)
    {
      if (item == itemTab)
      {
        item.ActivateTab(true);
      }
      else
      {
        item.ActivateTab(false);
      }
    }
  }

  private void RepositionTabsItem()
  {
    if (gridTabs == null)
    {
      return;
    }

    UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);

    if (root == null)
    {
      return;
    }

    // Converts the screen width to UI units and splits it across the tabs. At 1080x1920 with
    // activeHeight 1280 that gives 720 units, or 240 per tab for three tabs.
    gridTabs.cellWidth = Mathf.Ceil((float)Screen.width *
      ((float)root.activeHeight /
      (float)Screen.height
      ))
      / tabItemsList.Count;

    gridTabs.Reposition();
    gridTabs.onReposition += OnRepositionComplete;
  }

  private void OnRepositionComplete()
  {
    if (GameSettings.debugMode)
    {
      Debug.Log("Reposition for tabs in shop View completed");
    }
  }

}
