/*
 * Loads developer info from a JSON text asset at Start and copies it into the InfoSettings
 * singleton. The asset is an array of DevelopersInfo records. Each record reads SomeProperty and a
 * Developers array whose entries read Name, LastName and Employment, skipping absent keys. Only
 * the first record is used, and writing back to JSON is left empty in both classes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DeveloperInfo: JsonInterface
{
    public string name;
    public string lastName;
    public string employment;

    public override void FromJson(Hashtable json)
    {
        if (json.Contains("Name"))
        {
            name = (string) json["Name"];
        }
        if (json.Contains("LastName"))
        {
            lastName = (string)json["LastName"];
        }
        if (json.Contains("Employment"))
        {
            employment = (string)json["Employment"];
        }
    }

    public override void ToJsonObject(Hashtable json)
    {
    }
}

public class DevelopersInfo: JsonInterface
{
    public string someProperty;
    public List<DeveloperInfo> developerInfo = new List<DeveloperInfo>();

    public override void FromJson(Hashtable json)
    {
        if (json.Contains("SomeProperty"))
        {
            // ToString accepts non-string values, unlike the casts in DeveloperInfo.
            someProperty = json["SomeProperty"].ToString();
        }
        if (json.Contains("Developers"))
        {
            developerInfo = ((ArrayList)json["Developers"]).toList<DeveloperInfo>();
        }
    }

    public override void ToJsonObject(Hashtable json)
    {
    }
}

public class InfoLoader : MonoBehaviour
{
    public TextAsset infoFile;

    private List<DevelopersInfo> settList = new List<DevelopersInfo>();

    private void Start()
    {
        ReadConfig();
    }

    void ReadConfig()
    {
        var settArray = MiniJsonExtensions.arrayListFromJson(infoFile.text);
        settList = settArray.toList<DevelopersInfo>();
        if (settList != null)
        {
            SetConfig();
        }
    }

    void SetConfig()
    {
        var info = new DevelopersInfo();
        // With an empty list a fresh DevelopersInfo is copied, leaving someSetting null and
        // developerInfo empty.
        if (settList.Count != 0)
        {
            info = settList[0];
        }
        else 
        {
            if (GameSettings.debugMode)
                Debug.LogError("Info-list is empty");
        }
        InfoSettings.Instance.someSetting = info.someProperty;
        InfoSettings.Instance.developerInfo = info.developerInfo;
    }
}
