/*
 * Builds and maintains the NGUI table of extra store items. Start creates one AdditionalItem row
 * for each entry in AdditionalController's list and lays them out. Purchases and hide requests
 * trigger repositioning, and hides "remove_ads" once it is owned. After a settings download,
 * "UpdateAdditionalPurchaseList" destroys all rows and rebuilds them. isProcessed keeps that
 * rebuild from starting while a load is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdditionalShopManager : MonoBehaviour
{
    public GameObject additionalItem;
    public UITable additionalList;

    /// <summary>
    /// Rows created from the prefab, in the order of the controller's list.
    /// </summary>
    private List<AdditionalItem> otherItemShowList = new List<AdditionalItem>();
    /// <summary>
    /// Keeps repeated reposition requests to a single end-of-frame coroutine.
    /// </summary>
    private bool isProcessReposition = false;
    /// <summary>
    /// True from the start of a load until RepositionList finishes. WaitAndUpdateList waits on it
    /// before destroying rows.
    /// </summary>
    private bool isProcessed = false;

    public void Start()
    {
        LoadPurchaseList();
        this.OnRepositonList();
    }

    void OnEnable()
    {
        // OnEnable runs before Start on first activation. The row list is still empty then, so
        // this call returns at once, and later enables do the real relayout.
        RepositionList();
        Messenger.AddListener("PurchaseAdditionalItem", RepositionList);
        Messenger.AddListener("UpdateAdditionalPurchaseList", UpdatePurchaseList);
        Messenger.AddListener("RepositionAdittionalShop", OnRepositonList);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("PurchaseAdditionalItem", RepositionList);
        Messenger.RemoveListener("UpdateAdditionalPurchaseList", UpdatePurchaseList);
        Messenger.RemoveListener("RepositionAdittionalShop", OnRepositonList);
        // A disable stops WaitAndReposition, so the flag is cleared for the next request.
        isProcessReposition = false;
    }

    private void LoadPurchaseList()
    {
        isProcessed = true;
        foreach (OtherPurchase otherPurchase in AdditionalController.Instance.otherPurchaseList)
        {
            // Each row is a child of the table object, so UITable can lay it out, and
            // OnClickBuyInItem is its click callback.
            AdditionalItem tempAdditionalItem = NGUITools.AddChild(additionalList.gameObject, additionalItem).GetComponent<AdditionalItem>();
            otherItemShowList.Add(tempAdditionalItem);
            tempAdditionalItem.UpdateInformation(otherPurchase, OnClickBuyInItem);
        }
        RepositionList();
    }

    private void RepositionList()
    {
        if (otherItemShowList.Count == 0)
        {
            return;
        }

        // Each controller entry is matched to its row by workName, so rows stay correct even when
        // their order differs.
        if (AdditionalController.Instance.otherPurchaseList.Count != 0)
        {
            foreach (OtherPurchase purchInfo in AdditionalController.Instance.otherPurchaseList)
            {
                if (purchInfo != null)
                {
                    AdditionalItem tempAdditItem = otherItemShowList.Find(p => p.ThisPurchase != null && p.ThisPurchase.purcaseInfo != null && purchInfo.purcaseInfo != null && p.ThisPurchase.purcaseInfo.workName == purchInfo.purcaseInfo.workName);
                    if (tempAdditItem != null && tempAdditItem.ThisPurchase != null)
                    {
                        //hide the "Remove ADS" item once it is bought or ads are already removed
                        if ((tempAdditItem.ThisPurchase.isBought == 1 && tempAdditItem.ThisPurchase.purcaseInfo.sku == "remove_ads") || (tempAdditItem.ThisPurchase.purcaseInfo.sku == "remove_ads" && UnityAdsController.Instance.IsAdsRemoved))
                        {
                            if (tempAdditItem.gameObject != null)
                            {
                                tempAdditItem.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        // The table is enabled again before Reposition, so the layout runs even if the table was
        // turned off.
        additionalList.enabled = true;
        additionalList.Reposition();
        isProcessed = false;
    }

    public void OnRepositonList()
    {
        // repositionNow makes NGUI lay the table out on its next update. The coroutine adds a
        // second pass after the frame ends, by which time deactivated rows have been applied.
        additionalList.repositionNow = true;
        if (!this.isProcessReposition)
        {
            StartCoroutine(WaitAndReposition());
        }
    }

    private IEnumerator WaitAndReposition()
    {
        this.isProcessReposition = true;
        yield return new WaitForEndOfFrame();
        additionalList.Reposition();
        this.isProcessReposition = false;
    }

    private void UpdatePurchaseList()
    {
        if (otherItemShowList.Count == 0)
        {
            return;
        }
        // Reading IsLoadNewSettings clears it, so only the first "UpdateAdditionalPurchaseList"
        // after a settings download rebuilds the rows. Later broadcasts return here.
        if (!AdditionalController.Instance.IsLoadNewSettings)
        {
            return;
        }
        RepositionList();
        StartCoroutine(WaitAndUpdateList());
    }

    private IEnumerator WaitAndUpdateList()
    {
        // Waits frame by frame until any running load has finished, so rows are never destroyed
        // mid-build.
        while (isProcessed)
        {
            yield return null;
        }
       
        foreach (AdditionalItem additTarget in otherItemShowList)
        {
            // Destroy takes effect at the end of the frame, while the list is cleared at once, so
            // the new rows built by LoadPurchaseList are the only ones tracked.
            Destroy(additTarget.gameObject);
        }
        otherItemShowList.Clear();
        LoadPurchaseList();
    }

    private void OnClickBuyInItem(OtherPurchase otherPurchase)
    {
        if (GameSettings.debugMode)
        {
            Debug.LogWarning("Items click " + otherPurchase.purcaseInfo.name);
        }
        // The purchase is passed to the controller, which chooses between the free and the store
        // path.
        AdditionalController.Instance.PurchaseOther(otherPurchase);
    }
}
