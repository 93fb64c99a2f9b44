/*
 * Ship catalog, with seven built-in ships. The first is free and has no sku; the others carry skus
 * and availability levels from 18 up to 142. FromJson replaces the whole list when the key is
 * present.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ShipsData : JsonInterface
{
    public static readonly ShipsData DEFAULT = new ShipsData();

    public List<ShipData> shipList;

    public ShipsData()
    {
        shipList = new List<ShipData>();
        shipList.Add(new ShipData(1, "Ship_1", 1, string.Empty, 1));
        shipList.Add(new ShipData(1, "Ship_2", 0, "ship.2", 18));
        shipList.Add(new ShipData(1, "Ship_3", 0, "ship.3", 38));
        shipList.Add(new ShipData(1, "Ship_4", 0, "ship.4", 61));
        shipList.Add(new ShipData(1, "Ship_5", 0, "ship.5", 89));
        shipList.Add(new ShipData(1, "Ship_6", 0, "ship.6", 118));
        shipList.Add(new ShipData(1, "Ship_7", 0, "ship.7", 142));
    }

    public override void FromJson(Hashtable json)
    {
        if (json.Contains("ShipData")) shipList = ((ArrayList)json["ShipData"]).toList<ShipData>();
    }

    public override void ToJsonObject(Hashtable json)
    {
        // Reference comparison: any instance other than DEFAULT owns a separate list, so its list
        // is always written.
        if (shipList != DEFAULT.shipList) json["ShipData"] = shipList;
    }
}
