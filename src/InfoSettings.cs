/*
 * Lazily created singleton that holds the developer settings InfoLoader copies in; the first read
 * of Instance creates it with an empty string and an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfoSettings
{
    private static InfoSettings instance;

    public string someSetting = string.Empty;

    public List<DeveloperInfo> developerInfo = new List<DeveloperInfo>(); 

    public static InfoSettings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new InfoSettings();
            }
            return instance;
        }  
    }
}
