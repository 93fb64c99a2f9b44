/*
 * Energy refill popup: on start it shows the price of the refill product and looks the product up
 * in the shop. The fill action buys it only when the current character is below max energy and
 * otherwise shows a full-energy message.
 */
using UnityEngine;

public class EnergyRefillPopup : Popup
{
    public UILabel fillPriceLabel;
	public AnaliticsEventTrigger fillTrigger;
	
	Product fillProduct;
	
	void Start()
	{			
		GameAnaliticsParametrProcessor.MenuScene = MainViewManager.Instance.currentView.name;	
		fillPriceLabel.text = ShopManager.Instance.GetPriceBySku("bozon");
		fillProduct = ShopManager.Instance.Find("bozon");
	}
	
	public void OnFillEnergyEvent()
	{
		if (fillProduct != null)
		{
			if (PlayersController.Instance.CurrentCharacter.currentEnergy < PlayersController.Instance.CurrentCharacter.characterData.maxEnergy)
				ShopManager.Instance.Purchase(fillProduct);
			else
				PopupStack.Instance.ShowMessage(Localization.Get("energy_full_alert_body"));
		}
	}
	
	public void ClosePopup()
	{
		// Closes only when this popup is on top, so a ClosePopupManual broadcast doesn't close
		// some other popup.
		if (PopupStack.CurrentPopup == gameObject)
		{
			PopupStack.Instance.ClosePopup();
		}
	}
	
	void OnEnable()
	{
		Messenger.AddListener("ClosePopupManual", ClosePopup);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("ClosePopupManual", ClosePopup);
	}
	
	public void OnAddEnergyCapacityEvent()
	{
		EnergySystem.Instance.IncreaseMaxEnergyOn(5);
		OnFillEnergyEvent();
	}
	
	public void OnCloseEvent()
	{
		PopupStack.Instance.ClosePopup();
	}
}
