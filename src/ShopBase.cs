/*
 * Base store component: holds purchase callbacks keyed by SKU string and virtual purchase
 * operations that do nothing here, for subclasses to override.
 */
using UnityEngine;

public class ShopBase : MonoBehaviour
{
	public const string METHOD_PURCHASE = "shop/purchase";

	public delegate void Callback (string sku);




	public bool fireBussinesEvent;

	public Callback purchaseCompleteEvent;
	public Callback purchaseFailEvent;
	public Callback purchaseCancelEvent;
	public Callback purchaseRestoreEvent;


	/// <summary>
	/// The base returns ".test"; subclasses may override it.
	/// </summary>
	public virtual string SkuSuffix
	{
		get { return ".test"; }
	}




	public virtual void Purchase(Product item)
	{}

	public virtual void VerifyProducts(Product[] items)
	{}

	public virtual void RestoreCompleatedPurchase()
	{}

	public virtual void AutoConsumeTransAct(bool activate)
	{}

	public virtual void ComleteAllTransAction()
	{}
}
