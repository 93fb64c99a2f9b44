/*
 * The settings reply: "d" holds the settings table that GameSettingsData reads.
 */
using System.Collections;

public class SettingsResponse : Response
{
    public Hashtable gameSettingData;

    public override void FromJson(Hashtable json)
    {
        base.FromJson(json);
        gameSettingData = json["d"] as Hashtable;
    }
}
