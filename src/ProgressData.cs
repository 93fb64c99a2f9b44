/*
 * The progress record kept in step with the online account: the level states and best points
 * that LevelStateManager keeps in PlayerPrefs, and the time of the last sync. GetData asks the
 * holders to flush ("SyncPrefs") and reads PlayerPrefs; SetData writes the record back and
 * announces it ("PrefsUpdated"), after which ships are unlocked from the passed levels. The sync
 * time is Unix seconds; this device's last one is kept in PlayerPrefs, and a device that never
 * synced dates its progress now.
 */
using System;
using System.Collections;
using UnityEngine;

public class ProgressData : JsonInterface
{
    private const string statesKey = "levelStateInfo";
    private const string pointsKey = "levelPointInfo";
    private const string syncTimeKey = "SyncTime";

    public Hashtable levelStates = new Hashtable();
    public Hashtable levelPoints = new Hashtable();
    private int syncTime;

    public DateTime SyncTime
    {
        get { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(syncTime).ToLocalTime(); }
    }

    public void GetData()
    {
        Messenger.Broadcast("SyncPrefs");
        levelStates = MiniJsonExtensions.hashtableFromJson(PlayerPrefs.GetString(statesKey)) ?? new Hashtable();
        levelPoints = MiniJsonExtensions.hashtableFromJson(PlayerPrefs.GetString(pointsKey)) ?? new Hashtable();
        syncTime = PlayerPrefs.GetInt(syncTimeKey, TimeUtils.GetTimeStamp());
    }

    public void SetData()
    {
        PlayerPrefs.SetString(statesKey, MiniJSON.jsonEncode(levelStates));
        PlayerPrefs.SetString(pointsKey, MiniJSON.jsonEncode(levelPoints));
        PlayerPrefs.SetInt(syncTimeKey, syncTime);
        PlayerPrefs.Save();
        Messenger.Broadcast("PrefsUpdated");
    }

    /// <summary>
    /// A device may take the remote record without asking when it has not passed any level.
    /// </summary>
    public bool OverrideLocalCondition()
    {
        return LastPassedLevel() == 0;
    }

    /// <summary>
    /// The remote record may be replaced when no other device has synced since this one did.
    /// </summary>
    public bool OverrideRemoteCondition(ProgressData remote)
    {
        return remote.syncTime <= syncTime;
    }

    public void UpdateTime()
    {
        syncTime = TimeUtils.GetTimeStamp();
        PlayerPrefs.SetInt(syncTimeKey, syncTime);
        PlayerPrefs.Save();
    }

    public int LastPassedLevel()
    {
        int last = 0;
        foreach (DictionaryEntry entry in levelStates)
        {
            int level = Convert.ToInt32(entry.Key);
            if (Convert.ToInt32(entry.Value) == (int)NodeState.PASSED && level > last)
            {
                last = level;
            }
        }
        return last;
    }

    public string ToJsonString()
    {
        return MiniJSON.jsonEncode(this);
    }

    public override void FromJson(Hashtable json)
    {
        if (json.Contains(statesKey)) levelStates = (Hashtable)json[statesKey];
        if (json.Contains(pointsKey)) levelPoints = (Hashtable)json[pointsKey];
        if (json.Contains(syncTimeKey)) syncTime = Convert.ToInt32(json[syncTimeKey]);
    }

    public override void ToJsonObject(Hashtable json)
    {
        json[statesKey] = levelStates;
        json[pointsKey] = levelPoints;
        json[syncTimeKey] = syncTime;
    }
}
