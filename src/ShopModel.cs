/*
 * Holds shop data models that read short keys from a decoded JSON Hashtable in FromJson and, where
 * defined, write the same keys back in ToJsonObject. ShopResponse carries a product list plus time
 * and error code, and ShopPurchaseResponse carries purchase identifiers. Product nests lists of
 * Item and Price, and Price nests PriceItem entries. In every FromJson here, a missing key leaves
 * the field at its existing value.
 */
using System.Collections;

public class ShopResponse : Response
{
	public Product[] products;
	public int time;
	public int error_code;

	public ShopResponse()
	{
	}

	public ShopResponse(Hashtable ht)
		: base(ht)
	{

	}

	/// <summary>
	/// Reads keys "d", "z" and "e" after the base fields; the int casts expect boxed int values.
	/// </summary>
	public override void FromJson(Hashtable json)
	{
		base.FromJson(json);
		if (json.Contains("d"))
		{
			products = ((ArrayList)json["d"]).toArray<Product>();
		}

		if (json.Contains("z"))
		{
			time = (int)json["z"];
		}

		if (json.Contains("e"))
		{
			error_code = (int)json["e"];
		}
	}
}

public class ShopPurchaseResponse : Response
{
	public string sku;
	public string externalSku;
	public string transactionId;
	
	public ShopPurchaseResponse()
	{
	}
	
	public ShopPurchaseResponse(Hashtable ht)
		: base(ht)
	{
		
	}
	
	public override void FromJson(Hashtable json)
	{
		base.FromJson(json);
		// Reads the purchase identifiers from keys "s", "ex" and "i"; each is cast to string.
		if (json.Contains("s"))
		{
			sku = (string)json["s"];
		}
		
		if (json.Contains("ex"))
		{
			externalSku = (string)json["ex"];
		}
		
		if (json.Contains("i"))
		{
			transactionId = (string)json["i"];
		}
	}
}

public class ProductsCache : JsonInterface
{
	public int lastUpdate;
	public Product[] products;

	public ProductsCache()
	{
	}

	/// <summary>
	/// Scans products linearly and returns the first entry whose sku matches, or null. products
	/// must already be set, because foreach over null throws.
	/// </summary>
	public Product GetBySKU(string sku)
	{
		foreach (Product p in products)
		{
			if (p.sku == sku)
			{
				return p;
			}
		}
		
		return null;
	}

	public override void FromJson(Hashtable json)
	{
		if (json.Contains("d"))
		{
			products = ((ArrayList)json["d"]).toArray<Product>();
		}
	}

	public override void ToJsonObject(Hashtable json)
	{
		json["d"] = products;
	}
}


public class Product : JsonInterface
{
	public string title = string.Empty;
	public string subTitle = string.Empty;	
	public string description = string.Empty;
	public string image = string.Empty;
	public string sku;
	public System.Collections.Generic.List<Item> items;
	public System.Collections.Generic.List<Price> prices;
	public int bundleUID;
	public System.Collections.Generic.List<string> categories;	
	public string price_currency;
	public PriceItem externalPrice;
	public int qty;

	public Product()
	{
	}

	/// <summary>
	/// After all keys are read, externalPrice is derived from the first PriceItem of the first
	/// Price. For example, "pr" = [{"it":[X, Y]}] sets externalPrice to X. With no prices, or a
	/// first price without items, it is set to null.
	/// </summary>
	public override void FromJson(Hashtable json)
	{
		if (json.Contains("s"))
		{
			sku = (string)json["s"];
		}

		if (json.Contains("it"))
		{
			items = ((ArrayList)json["it"]).toList<Item>();
		}

		if (json.Contains("pr"))
		{
			prices = ((ArrayList)json["pr"]).toList<Price>();
		}

		if (json.Contains("tl"))
		{
			title = (string)json["tl"];
		}

		if (json.Contains("ts"))
		{
			subTitle = (string)json["ts"];
		}
		
		if (json.Contains("ds"))
		{
			description = (string)json["ds"];
		}

		if (json.Contains("im"))
		{
			image = (string)json["im"];
		}

		if (json.Contains("ab"))
		{
			// Uses GetInt32 rather than a direct cast, unlike the other integer fields here.
			bundleUID = json.GetInt32("ab");
		}

		if (json.Contains("ct"))
		{
			categories = ((ArrayList)json["ct"]).asList<string>();
		}
		
		if (json.Contains("q"))
		{
			qty = (int)json["q"];
		}
		
		if (prices != null && prices.Count > 0 && prices[0].items != null && prices[0].items.Count > 0)
		{
			externalPrice = prices[0].items[0];
		}
		else
		{
			externalPrice = null;
		}
	}

	/// <summary>
	/// price_currency and externalPrice are not written; externalPrice is rebuilt from "pr" when
	/// the data is read back.
	/// </summary>
	public override void ToJsonObject(Hashtable json)
	{
		json["s"] = sku;
		json["it"] = items;
		json["pr"] = prices;
		json["tl"] = title;
		json["ts"] = subTitle;
		json["ds"] = description;
		json["im"] = image;
		json["ab"] = bundleUID;
		json["ct"] = categories;
		json["q"] = qty;
	}

	/// <summary>
	/// Collects the sku of every PriceItem under every Price marked external, in list order. prices
	/// must be non-null.
	/// </summary>
	public string[] GetItemsSKU()
	{
		System.Collections.Generic.List<string> skus = new System.Collections.Generic.List<string>();

		foreach (Price p in prices)
		{
			if (p.isExternal)
			{
				foreach (PriceItem pi in p.items)
				{
					skus.Add(pi.sku);
				}
			}
		}

		return skus.ToArray();
	}
}

public class Item : JsonInterface
{
	public string sku;
	public int quantity;

	public Item()
	{
	}

	public override void FromJson(Hashtable json)
	{
		if (json.Contains("s"))
		{
			sku = (string)json["s"];
		}

		if (json.Contains("q"))
		{
			quantity = (int)json["q"];
		}
	}

	public override void ToJsonObject(Hashtable json)
	{
		json["s"] = sku;
		json["q"] = quantity;
	}
}

public class Price : JsonInterface
{
	public bool isExternal;
	public System.Collections.Generic.List<PriceItem> items;

	public Price()
	{
	}

	public override void FromJson(Hashtable json)
	{
		if (json.Contains("ex"))
		{
			// Any value of 1 or more counts as external; for example, 0 is false and 2 is true.
			isExternal = (int)json["ex"] >= 1;
		}

		if (json.Contains("it"))
		{
			items = ((ArrayList)json["it"]).toList<PriceItem>();
		}
	}

	public override void ToJsonObject(Hashtable json)
	{
		// Written back as 1 or 0, so a stored 2 reads back as 1.
		json["ex"] = isExternal ? 1 : 0;
		json["it"] = items;
	}
}

public class PriceItem : JsonInterface
{
	public float quantity;
	public string sku = string.Empty;

	public PriceItem()
	{
	}

	public override void FromJson(Hashtable json)
	{
		if (json.Contains("s"))
		{
			sku = (string)json["s"];
		}

		if (json.Contains("q"))
		{
			// Uses GetFloat because the quantity is fractional.
			quantity = json.GetFloat("q");
		}
	}

	public override void ToJsonObject(Hashtable json)
	{
		json["s"] = sku;
		json["q"] = quantity;
	}
}
