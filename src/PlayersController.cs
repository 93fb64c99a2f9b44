/*
 * Owns the persistent list of PlayerCharacter objects and the currently selected character. The
 * list is rebuilt from GameSettings.charactersData whenever new settings arrive, and the selection
 * is kept in the "currentCharacter" PlayerPrefs key; with none saved the first owned character is
 * selected. When the levels view opens, free characters unlocked by a passed level, or characters
 * flagged available, get a one-time unlock view. Buying a character either marks it bought at once
 * (free characters) or starts a store purchase, which the store later reports through
 * OnPurchaseComplete. The energy of the characters that are not selected is caught up here through
 * EnergySystem.UpdateCharacterEnergy. The prefabs of the characters are matched by object name to
 * their workName.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayersController : MonoBehaviour
{
    /// <summary>
    /// Game players (with a Player component), one per character, named after its workName.
    /// </summary>
    public GameObject[] playerPrefabs;
    /// <summary>
    /// Display models shown in the shop carousel and on the level map, named after the workName.
    /// </summary>
    public GameObject[] playerCogPrefabs;
    /// <summary>
    /// The PlayerSelectPopup prefab opened by OpenItemPopup.
    /// </summary>
    public GameObject playerSelectPopup;

    /// <summary>
    /// Rebuilt in full by UpdateCharacterList, so PlayerCharacter objects held elsewhere go stale
    /// after a settings download.
    /// </summary>
    public List<PlayerCharacter> playerCharacterList = new List<PlayerCharacter>();
    /// <summary>
    /// Set to the old selection on each assignment to CurrentCharacter.
    /// </summary>
    public PlayerCharacter previousCharacter;
    public bool showMessFailPur = false;

    private PlayerCharacter currentCharacter;

    private static PlayersController _instance;
    private bool isLoadNewSettings = false;
    private bool onClickToBuyCharacter;
    private bool allowUnlockCharacter = false;

    public static PlayersController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(PlayersController)) as PlayersController;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Reading the flag clears it: it returns true once after a settings download.
    /// </summary>
    public bool IsLoadNewSettings
    {
        get
        {
            bool value = isLoadNewSettings;
            isLoadNewSettings = false;
            return value;
        }
    }

    void Awake()
    {
        // The instance may already have been found (and its list built) by a caller that woke
        // earlier, such as EnergySystem.
        if (_instance == null || _instance == this)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
            if (currentCharacter == null)
            {
                UpdateCharacterList();
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public PlayerCharacter CurrentCharacter
    {
        get
        {
            if (currentCharacter == null)
            {
                UpdateCharacterList();
            }
            return currentCharacter;
        }
        set
        {
            previousCharacter = currentCharacter;
            currentCharacter = value;
            PlayerPrefs.SetString("currentCharacter", currentCharacter.characterData.workName);
            PlayerPrefs.Save();
            Messenger.Broadcast<PlayerCharacter>("ChoseNewCharacter", currentCharacter);
        }
    }

// ==================================================================================================
#region MonoHandle

    void OnEnable()
    {
        Messenger.AddListener("LevelsViewOpen", LevelViewOpen);
        Messenger.AddListener("SettingsDownloaded", OnSettingsDownload);
        Messenger.AddListener("PrefsUpdated", UpdateCharacterPrefs);
        Messenger.AddListener<bool>("OnAuthentication", UpdateFreeCharacters);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("LevelsViewOpen", LevelViewOpen);
        Messenger.RemoveListener("SettingsDownloaded", OnSettingsDownload);
        Messenger.RemoveListener("PrefsUpdated", UpdateCharacterPrefs);
        Messenger.RemoveListener<bool>("OnAuthentication", UpdateFreeCharacters);
    }

    void LevelViewOpen()
    {
        if (playerCharacterList.Count == 0)
        {
            UpdateCharacterList();
        }
        TriggerNewCharacter();
    }

#endregion
// ==================================================================================================
#region Update

    void OnSettingsDownload()
    {
        UpdateCharacterList();
        isLoadNewSettings = true;
    }

    public void UpdateCharacterList()
    {
        playerCharacterList.Clear();
        foreach (CharacterData data in GameSettings.charactersData.charecterList)
        {
            playerCharacterList.Add(new PlayerCharacter(data, IsCharacterAlreadyBought(data.workName)));
        }

        string saved = PlayerPrefs.GetString("currentCharacter", string.Empty);
        PlayerCharacter target = playerCharacterList.Find(p => p.characterData.workName == saved);
        if (target == null)
        {
            target = playerCharacterList.Find(p => p.isBouth == 1);
        }
        CurrentCharacter = target ?? playerCharacterList[0];
        Messenger.Broadcast("PlayerCharacterListUpdated");
    }

    private int IsCharacterAlreadyBought(string workName)
    {
        // "Characte_1" is owned from the start; the others once their "_buy" pref is 1.
        if (workName == "Characte_1" || PlayerPrefs.GetInt(workName + "_buy") == 1)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// A character can be had once its level is passed or it is flagged available.
    /// </summary>
    private bool IsUnlocked(PlayerCharacter pc)
    {
        return pc.characterData.workName == "Characte_1" || pc.available
            || LevelStateManager.Instance.IsLevelPassed(pc.characterData.levelAvailable);
    }

    private void TriggerNewCharacter()
    {
        foreach (PlayerCharacter pc in playerCharacterList)
        {
            // Paid characters stay for sale after their level is passed; only free ones unlock.
            if ((pc.characterData.isFree == 1 && IsUnlocked(pc)) || pc.available)
            {
                if (pc.isShow == 0)
                {
                    // The delay lets the levels view finish opening before the view check.
                    StartCoroutine(OpenUnlockItemPopupWithDelay(pc, 0.2f));
                }
            }
        }
    }

    private IEnumerator OpenUnlockItemPopupWithDelay(PlayerCharacter pc, float delay)
    {
        yield return new WaitForSeconds(delay);
        // A view still fading in refuses the next ShowView, so the unlock view waits for it.
        while (MainViewManager.Instance.IsViewChanging) yield return null;
        OpenUnlockItemPopup(pc);
    }

    private void OpenUnlockItemPopup(PlayerCharacter pc)
    {
        if (pc.characterData.workName == "Characte_1" || pc.isShow != 0)
        {
            return;
        }
        if (MainViewManager.Instance.currentView != MainViewManager.Instance.LevelsView)
        {
            return;
        }
        if (PopupStack.CurrentPopup != null && PopupStack.CurrentPopup.GetComponent<PlayerSelectPopup>() != null)
        {
            return;
        }

        MainViewManager.Instance.OnUnlockCharacterView(pc, UnlockCharacterBuy);
        pc.isShow = 1;
        pc.isBouth = 1;
        pc.available = true;
        Messenger.Broadcast("PurchaseCharacter");
    }

    private void UnlockCharacterBuy(PlayerCharacter pc)
    {
        pc.isBouth = 1;
        CurrentCharacter = pc;
    }

#endregion
// ==================================================================================================
#region Purchase

    public void PurchaseCharacterItem(PlayerCharacter pc, bool withPopup)
    {
        if (pc == null || pc.isBouth == 1 || (pc.characterData.isFree == 1 && !IsUnlocked(pc)))
        {
            return;
        }

        // Free characters skip the store once their level is passed; paid ones go to the store
        // whether or not their level is passed. A PlayerSelectPopup, when open, is closed first.
        if (pc.characterData.isFree == 1)
        {
            if (withPopup)
            {
                PopupStack.Instance.ClosePopup();
            }
            BoughtFree(pc);
            CurrentCharacter = pc;
            return;
        }

        Product product = ShopManager.Instance.Find(pc.characterData.sku);
        if (product != null)
        {
            ShopManager.Instance.Purchase(product);
            onClickToBuyCharacter = true;
        }
        else
        {
            if (withPopup)
            {
                PopupStack.Instance.ClosePopup();
            }
            PopupStack.Instance.ShowMessage(Localization.Get("const_error_noAccess"));
        }
    }

    /// <summary>
    /// Marks a free character bought without selecting it; a character already bought is left
    /// alone.
    /// </summary>
    public void BoughtFree(PlayerCharacter pc)
    {
        if (pc == null || pc.isBouth == 1)
        {
            return;
        }
        pc.isBouth = 1;
        pc.isShow = 1;
        Messenger.Broadcast("PurchaseCharacter");
    }

    public void OpenItemPopup(PlayerCharacter pc)
    {
        GameObject go = NGUITools.AddChild(PopupStack.Instance.gameObject, playerSelectPopup);
        go.GetComponent<PlayerSelectPopup>().UpdatePopup(pc, PurchaseCharacterItem);
        PopupStack.Instance.OpenPopup(go);
    }

    public void OnCancelFaildePurchase()
    {
        onClickToBuyCharacter = false;
    }

    public void OnPurchaseComplete(Product product)
    {
        // Characters are matched by store sku; restores also arrive here.
        PlayerCharacter target = playerCharacterList.Find(p => p.characterData.sku == product.sku);
        if (target != null && target.isBouth == 0)
        {
            target.isBouth = 1;
            target.isShow = 1;
            Messenger.Broadcast("PurchaseCharacter");

            // A character that comes back during a restore is marked owned but is not selected.
            if (onClickToBuyCharacter && !ShopManager.Instance.RestorePurchaseFinish)
            {
                CurrentCharacter = target;
            }
            ShopManager.Instance.CheckSomeRestore(false);
        }
        else if (target == null && showMessFailPur)
        {
            PopupStack.Instance.ShowMessage("Character is not found, sku is: " + product.sku);
        }
    }

#endregion
// ==================================================================================================
#region Energy

    /// <summary>
    /// Saves the current character's energy and timer (its setters write them), catches up the
    /// other owned characters and tells the energy displays.
    /// </summary>
    public void UpdateEnergy()
    {
        CatchUpOtherCharacters();
        PlayerPrefs.Save();
        Messenger.Broadcast("EnergyUpdate");
        Messenger.Broadcast("RestoredPlayerEnergy");
    }

    /// <summary>
    /// How many owned characters other than the current one have full energy.
    /// </summary>
    public int CurrentFullyRestoredEnergy
    {
        get { return CatchUpOtherCharacters(); }
    }

    private int CatchUpOtherCharacters()
    {
        int fullRestore = 0;
        // Before EnergySystem wakes, restoreDelay is 0 and no refill can be counted.
        if (EnergySystem.restoreDelay > 0)
        {
            foreach (PlayerCharacter pc in playerCharacterList)
            {
                if (pc.isBouth == 1)
                {
                    EnergySystem.Instance.UpdateCharacterEnergy(pc, ref fullRestore);
                }
            }
        }
        return fullRestore;
    }

    /// <summary>
    /// Seconds until each owned character's energy is full, keyed by its display name.
    /// </summary>
    public Dictionary<string, int> GetRestoreEnergyAllCharacters()
    {
        CatchUpOtherCharacters();
        Dictionary<string, int> result = new Dictionary<string, int>();
        foreach (PlayerCharacter pc in playerCharacterList)
        {
            if (pc.isBouth == 1)
            {
                result[Localization.Get("const_" + pc.characterData.workName)] =
                    Mathf.Max(0, EnergySystem.Instance.GetFullRestoreTimeForCharacter(pc));
            }
        }
        return result;
    }

#endregion
// ==================================================================================================
#region Prefabs

    public GameObject ReturnCurrentPlayer()
    {
        return FindPrefab(playerPrefabs, CurrentCharacter);
    }

    public GameObject ReturnPlayerCog(PlayerCharacter pc)
    {
        return FindPrefab(playerCogPrefabs, pc);
    }

    private GameObject FindPrefab(GameObject[] prefabs, PlayerCharacter pc)
    {
        GameObject prefab = System.Array.Find(prefabs, p => p.name == pc.characterData.workName);
        return prefab != null ? prefab : prefabs[0];
    }

#endregion
// ==================================================================================================
#region ShopItems

    public void UnlockAllCharacter()
    {
        foreach (PlayerCharacter pc in playerCharacterList)
        {
            pc.isBouth = 1;
        }
        Messenger.Broadcast("PurchaseCharacter");
    }

    public void ClearAllHistory()
    {
        foreach (PlayerCharacter pc in playerCharacterList)
        {
            pc.ClearHistory();
        }
        PlayerPrefs.DeleteKey("currentCharacter");
        // With the field cleared the getter rebuilds the list, which selects "Characte_1" again.
        currentCharacter = null;
        currentCharacter = CurrentCharacter;
    }

    private void UpdateCharacterPrefs()
    {
        // The first "PrefsUpdated" after a login marks every unlocked free character as owned.
        if (allowUnlockCharacter)
        {
            allowUnlockCharacter = false;
            foreach (PlayerCharacter pc in playerCharacterList)
            {
                if ((pc.characterData.isFree == 1 && IsUnlocked(pc)) || pc.available)
                {
                    pc.isShow = 1;
                    pc.isBouth = 1;
                }
            }
            Messenger.Broadcast("UpdatePlayerShipPrefs");
        }
    }

    private void UpdateFreeCharacters(bool authenticated)
    {
        allowUnlockCharacter = authenticated;
    }

#endregion
}
