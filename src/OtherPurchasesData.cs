/*
 * Holds a list of extra purchase entries and each entry's fields, converting both to and from
 * JSON. The constructor seeds the list with two entries, and FromJson replaces it whole when its
 * key is present. Each entry writes only the fields that differ from its DEFAULT and reads values
 * by direct casts.
 */
using P31RestKit;
using System;
using System.Collections;
using System.Collections.Generic;

public class OtherPurchasesData : JsonInterface
{
	public List<OtherPurchaseData> otherPurchaseList;

    /// <summary>
    /// Seeds the two built-in entries, so a payload without the list key still has them.
    /// </summary>
    public OtherPurchasesData()
    {
		otherPurchaseList = new List<OtherPurchaseData>();
		otherPurchaseList.Add(new OtherPurchaseData(1, "Remove", "iconremoveAds", 0, "remove_ads"));
		otherPurchaseList.Add(new OtherPurchaseData(1, "Restore", "iconRestorePurchase", 1, "restore"));
    }
	
	public static readonly	OtherPurchasesData DEFAULT	= new OtherPurchasesData();

	public override void		FromJson(Hashtable json)
	{
		// The key is spelled OterPurchasesData in both methods and must stay identical. A loaded
		// array drops the seeded entries.
		if (json.Contains("OterPurchasesData")) otherPurchaseList = MiniJsonExtensions.toList<OtherPurchaseData>((ArrayList)json["OterPurchasesData"]);
	}
	override public void 	ToJsonObject(Hashtable json)
	{
		// Compared by reference to DEFAULT's separate list, so every other instance writes its
		// list.
		if (otherPurchaseList != DEFAULT.otherPurchaseList) json["OterPurchasesData"]	= otherPurchaseList;
	}
}

public class OtherPurchaseData : JsonInterface
{
	public int isPresentInGame = 0;
	public string name = string.Empty;
	public string workName = string.Empty;
	public int isFree = 0;
	public string sku = string.Empty;

    public OtherPurchaseData()
    {
    }

	public OtherPurchaseData(int otherIsPresentInGame, string otherName, string otherWorkName, int otherIsFree, string otherSku)
    {
		isPresentInGame = otherIsPresentInGame;
        name = otherName;
        workName = otherWorkName;
		isFree = otherIsFree;
		sku = otherSku;
    }

	public static readonly	OtherPurchaseData DEFAULT	= new OtherPurchaseData();

	public override void		FromJson(Hashtable json)
	{
		// These are direct unboxing casts. IsPresentInGame and IsFree must hold boxed ints, and
		// the name fields must hold strings; anything else throws InvalidCastException.
		if (json.Contains("IsPresentInGame")) isPresentInGame = (int)json["IsPresentInGame"];
        if (json.Contains("Name")) name = (string)json["Name"];
		if (json.Contains("WorkName")) workName = (string)json["WorkName"];
		if (json.Contains("IsFree")) isFree = (int)json["IsFree"];
		if (json.Contains("Sku")) sku = (string)json["Sku"];
	}
	override public void 	ToJsonObject(Hashtable json)
	{
		if (isPresentInGame != DEFAULT.isPresentInGame) json["IsPresentInGame"] = isPresentInGame;
        if (name != DEFAULT.name) json["Name"] = name;
		if (workName != DEFAULT.workName) json["WorkName"] = workName;
		
		if (isFree != DEFAULT.isFree) json["IsFree"] = isFree;
		if (sku != DEFAULT.sku) json["Sku"] = sku;
	}
}
