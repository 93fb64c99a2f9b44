/*
 * Sends game events to GameAnalytics as design, business, progression and error events, acting as
 * the persistent singleton implementation of AnalyticsInterface. LogEvent sends each parameter as
 * its own design event. The event id joins the event name, optional level parts and the key with
 * colons. The value is the parameter parsed as a number, or a boolean mapped to 1 or 0. A first
 * pass finds the last text value and the padded level index, and a second pass builds the ids.
 * Business events map currency symbols to codes before sending.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameAnalyticsManager : AnalyticsInterface
{
    #region SINGLETON

    private static GameAnalyticsManager _instance;

    public static GameAnalyticsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (GameAnalyticsManager)FindObjectOfType(typeof(GameAnalyticsManager));
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            DontDestroyOnLoad(gameObject);
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    #endregion

    /// <summary>
    /// These fields are scratch state for LogEvent. They are reset at the start of each call that
    /// has parameters and carry results between its passes.
    /// </summary>
    private float f;
    private bool parsed;
    private bool b;
    private Dictionary<string, string> currencySign = new Dictionary<string, string>();
    private string textValue = string.Empty;
    private string levelNumber = string.Empty;

    public override void LogEvent( string eventName, Dictionary<string, string> parameters )
    {
        if (parameters != null)
        {
            f = 0;
            parsed = false;
            textValue = string.Empty;
            levelNumber = string.Empty;
            b = false;
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                // After this loop, textValue holds the last value that parses as neither float nor bool.
                // Earlier text values are overwritten.
                parsed = float.TryParse(pair.Value, out f);
                
                if(!parsed)
                {
                    parsed = bool.TryParse(pair.Value, out b);
                    if(!parsed)
                    {
                        textValue = pair.Value;
                    }
                }
            }

            foreach (KeyValuePair<string, string> pair in parameters)
            {
                // The level index is padded to three digits: "7" becomes "007" and "42" becomes
                // "042". Longer values are kept as they are.
                if (pair.Key == AnaliticsParameters.levelIndex.ToString())
                {
                    if (pair.Value.Length == 1)
                    {
                        levelNumber = "00" + pair.Value;
                    }
                    else if (pair.Value.Length == 2)
                    {
                        levelNumber = "0" + pair.Value;
                    }
                    else
                    {
                        levelNumber = pair.Value;
                    }


                }
            }
            if (eventName == "1.LEVEL_FAILED" || eventName == "1.LEVEL_COMPLETE" ||
                eventName == "LEVEL_FAILED_MovesMade" || eventName == "LEVEL_COMPLETE_MovesMade")
            {
                string lvlIndex = string.Empty;

                // For these four events the first level part comes from
                // GameAnaliticsParametrProcessor.LevelNumber, formatted so that 5 becomes "005".
                lvlIndex = GameAnaliticsParametrProcessor.LevelNumber.ToString("000");

                foreach (KeyValuePair<string, string> pair in parameters)
                {
                    // Text values are not sent as their own events because they have no numeric
                    // value. When there is no text value, every parameter is sent.
                    if(float.TryParse(pair.Value, out float _) || bool.TryParse(pair.Value, out b))
                    {
                        string strVal = pair.Value;
                        if (bool.TryParse(pair.Value, out b))
                        {
                            strVal = b ? "1" : "0";
                        }
                        // Example: a levelIndex of "5", a mode of "hard", moves of "12" and
                        // LevelNumber 5 send "1.LEVEL_COMPLETE:005:005:hard:moves" with value 12.
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName 
                            + ":" + (!string.IsNullOrEmpty(lvlIndex) ? lvlIndex + ":" : string.Empty)  
                            + (!string.IsNullOrEmpty(textValue) ? levelNumber + ":" : string.Empty) 
                            + (!string.IsNullOrEmpty(textValue) ? textValue + ":" : string.Empty) 
                            + pair.Key,
                            Convert.ToSingle(strVal));
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, string> pair in parameters)
                {
                    if (float.TryParse(pair.Value, out float _) || bool.TryParse(pair.Value, out b))
                    {
                        string strVal = pair.Value;
                        if (bool.TryParse(pair.Value, out b))
                        {
                            strVal = b ? "1" : "0";
                        }
                        // Other events get no LevelNumber part. With no text value, the id is just
                        // the event name, a colon and the key.
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName + ":" + (!string.IsNullOrEmpty(textValue) ? levelNumber + ":" : string.Empty) + (!string.IsNullOrEmpty(textValue) ? textValue + ":" : string.Empty) + pair.Key, Convert.ToSingle(strVal));
                    }
                }
            }
        }
        else
        {
            // Without parameters, a bare design event is sent with no value.
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName);
        }

        if(GameSettings.debugMode)
        {
            // f holds the last float parsed in the first pass.
            Debug.Log("Value f:" + f);
        }
        
    }
    public override void GA_BusinessEvent(string eventName, string currency, int amount, string cartType = "Shop")
    {
        // Events with an empty name or currency, or with a zero amount, are dropped. The name is
        // used as both the item type and the item id.
        if (!string.IsNullOrEmpty(eventName) && !string.IsNullOrEmpty(currency) && amount != 0)
        {
            GameAnalyticsSDK.GameAnalytics.NewBusinessEvent(CheckCurrency(currency), amount, eventName, eventName, cartType);
        }
    }
    string CheckCurrency(string currency)
    {
        // The symbol map is filled on first use. Unknown input is returned unchanged, so "€"
        // becomes "EUR" while "EUR" stays "EUR".
        if (currencySign.Count == 0)
        {
            InicialiceCurrency();
        }
        if (currencySign.ContainsKey(currency))
        {
            return currencySign[currency];
        }
        else
            return currency;
    }
    void InicialiceCurrency()
    {
        currencySign.Add("$", "USD");
        currencySign.Add("¥", "JPY");
        currencySign.Add("€", "EUR");
        currencySign.Add("£", "GBP");
    }
    public void SubmitProgressEvent(int levelId, GameAnalyticsSDK.GA_Progression.GAProgressionStatus status, int point)
    {
        // The level id is padded to three digits, so 12 becomes "012", matching the padding used
        // in design event ids.
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(status, levelId.ToString("D3"), point);
    }
    public void SubmitErrorEvent(GameAnalyticsSDK.GA_Error.GAErrorSeverity severety, string message)
    {
        // Empty or null messages are not sent.
        if(string.IsNullOrEmpty(message))
        {
            return;
        }
        GameAnalyticsSDK.GameAnalytics.NewErrorEvent(severety, message);
    }
}
