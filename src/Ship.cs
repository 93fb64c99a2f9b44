/*
 * Holds one ship's static data together with its per-player state: bought, shown and available.
 * Each state change is written straight to PlayerPrefs under keys built from the ship's workName,
 * and the file is saved on each change. The bought and shown values are kept in memory in packed
 * form through Utils.Pack and Utils.Unpack.
 */
using EasyEditorFeatures;
using UnityEngine;

public class Ship
{
    public ShipData shipData;
    
    private int _isBougth = 0;
    private int _isShow = 0;
    private bool _available = false;

    public Ship()
    {
    }

    public Ship (ShipData dataShip, int isAlreadyBuy)
    {
        shipData = dataShip;
        // Goes through the setter, so a bought value that differs from the stored one is also
        // written back to PlayerPrefs.
        this.isBought = isAlreadyBuy;
        if (dataShip.workName == "Ship_1")
        {
            // The setter writes 1 to "Ship_1_available", so the read on the next lines gives true
            // for that ship.
            this.available = true;
        }
        this.isShow = PlayerPrefs.GetInt(shipData.workName + "_show");
        this._available = PlayerPrefs.GetInt(this.shipData.workName + "_available") == 1? true : false;
    }

    public int isBought
    {
        get 
        {
            return Utils.Unpack(_isBougth);
        }
        set 
        {
            // PlayerPrefs is written only when the value changes, which avoids a save on every
            // repeated assignment.
            if (value != Utils.Unpack(_isBougth))
            {
                PlayerPrefs.SetInt(shipData.workName + "_buy", value);
                _isBougth = Utils.Pack(value);
                PlayerPrefs.Save();
            }
        }
    }

    public int isShow
    {
        get { return Utils.Unpack(_isShow); }
        set
        {
            PlayerPrefs.SetInt(shipData.workName + "_show", value);
            _isShow = Utils.Pack(value);
            PlayerPrefs.Save();
        }
    }

	public bool available
	{
		get { return this._available; }
		set
		{
			PlayerPrefs.SetInt(this.shipData.workName + "_available", value ? 1 : 0);
			this._available = value;
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Only the bought and shown keys are deleted. The "_available" key stays, so unlocks survive a
	/// history reset.
	/// </summary>
	public void ClearHistory()
    {
        PlayerPrefs.DeleteKey(shipData.workName + "_buy");
        PlayerPrefs.DeleteKey(shipData.workName + "_show");
    }
}
