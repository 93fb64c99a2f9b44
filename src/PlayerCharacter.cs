/*
 * Holds one character's static data together with its per-player state: bought, shown, available,
 * current energy and the start of its running energy refill. Each state change is written straight
 * to PlayerPrefs under keys built from the character's workName and saved, as Ship does. A
 * character never played starts with full energy.
 */
using UnityEngine;

public class PlayerCharacter
{
    public CharacterData characterData;

    private int _isBouth = 0;
    private int _isShow = 0;
    private bool _available = false;
    private int _currentEnergy;
    private int _restoreTimer;

    public PlayerCharacter(CharacterData data, int isAlreadyBuy)
    {
        characterData = data;
        this.isBouth = isAlreadyBuy;
        if (data.workName == "Characte_1")
        {
            this.available = true;
        }
        this.isShow = PlayerPrefs.GetInt(data.workName + "_show");
        this._available = PlayerPrefs.GetInt(data.workName + "_available") == 1;
        this._currentEnergy = PlayerPrefs.GetInt(data.workName + "_energy", data.maxEnergy);
        this._restoreTimer = PlayerPrefs.GetInt(data.workName + "_restoreTimer", 0);
    }

    public int isBouth
    {
        get { return Utils.Unpack(_isBouth); }
        set
        {
            if (value != Utils.Unpack(_isBouth))
            {
                PlayerPrefs.SetInt(characterData.workName + "_buy", value);
                _isBouth = Utils.Pack(value);
                PlayerPrefs.Save();
            }
        }
    }

    public int isShow
    {
        get { return Utils.Unpack(_isShow); }
        set
        {
            PlayerPrefs.SetInt(characterData.workName + "_show", value);
            _isShow = Utils.Pack(value);
            PlayerPrefs.Save();
        }
    }

    public bool available
    {
        get { return _available; }
        set
        {
            PlayerPrefs.SetInt(characterData.workName + "_available", value ? 1 : 0);
            _available = value;
            PlayerPrefs.Save();
        }
    }

    public int currentEnergy
    {
        get { return _currentEnergy; }
        set
        {
            _currentEnergy = value;
            PlayerPrefs.SetInt(characterData.workName + "_energy", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Unix seconds when the running refill period started; 0 when none runs.
    /// </summary>
    public int restoreTimer
    {
        get { return _restoreTimer; }
        set
        {
            _restoreTimer = value;
            PlayerPrefs.SetInt(characterData.workName + "_restoreTimer", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The store price of a paid character, or the free label.
    /// </summary>
    public string price
    {
        get
        {
            if (characterData.isFree == 1)
            {
                return Localization.Get("lbl_price_free");
            }
            return ShopManager.Instance.GetPriceBySku(characterData.sku);
        }
    }

    /// <summary>
    /// Deletes the bought, shown and energy keys, so the character is as on a new install. The
    /// "_available" key stays, as for ships.
    /// </summary>
    public void ClearHistory()
    {
        PlayerPrefs.DeleteKey(characterData.workName + "_buy");
        PlayerPrefs.DeleteKey(characterData.workName + "_show");
        PlayerPrefs.DeleteKey(characterData.workName + "_energy");
        PlayerPrefs.DeleteKey(characterData.workName + "_restoreTimer");
    }
}
