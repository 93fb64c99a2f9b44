/*
 * One ship's catalog entry: int flags for being in the game and being free, a work name, a store
 * sku and the level at which it becomes available. JSON is read per key and written only for
 * fields that differ from DEFAULT.
 */
using System;
using System.Collections;

public class ShipData : JsonInterface
{
    public static readonly ShipData DEFAULT = new ShipData();

    public int isPresentInGame, isFree, levelAvailable;
    public string workName = string.Empty;
    public string sku = string.Empty;

    /// <summary>
    /// Leaves the ints at 0 and the strings empty; DEFAULT is built this way, so these are the
    /// values ToJsonObject skips.
    /// </summary>
    public ShipData() { }

    public ShipData(int shipIsPresentInGame, string shipWorkName, int shipIsFree, string shipSku, int shipLevelAvailable)
    {
        isPresentInGame = shipIsPresentInGame;
        workName = shipWorkName;
        isFree = shipIsFree;
        sku = shipSku;
        levelAvailable = shipLevelAvailable;
    }

    public override void FromJson(Hashtable json)
    {
        // Direct casts throw InvalidCastException unless the stored value is a boxed int or a
        // string.
        if (json.Contains("IsPresentInGame")) isPresentInGame = (int)json["IsPresentInGame"];
        if (json.Contains("WorkName")) workName = (string)json["WorkName"];
        if (json.Contains("IsFree")) isFree = (int)json["IsFree"];
        if (json.Contains("Sku")) sku = (string)json["Sku"];
        if (json.Contains("LevelAvailable")) levelAvailable = (int)json["LevelAvailable"];
    }

    public override void ToJsonObject(Hashtable json)
    {
        if (isPresentInGame != DEFAULT.isPresentInGame) json["IsPresentInGame"] = isPresentInGame;
        // String inequality compares contents, so an empty work name is not written.
        if (workName != DEFAULT.workName) json["WorkName"] = workName;
        if (isFree != DEFAULT.isFree) json["IsFree"] = isFree;
        if (sku != DEFAULT.sku) json["Sku"] = sku;
        if (levelAvailable != DEFAULT.levelAvailable) json["LevelAvailable"] = levelAvailable;
    }
}
