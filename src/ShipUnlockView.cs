/*
 * Presents a newly unlocked ship by loading its model from Resources, placing it under
 * characterRoot and showing its localized name. UnlockShipView must run before either button
 * handler, since it sets unlockedShip and the optional callback that those handlers read. OnEnable
 * plays the unlock sound, and OnDisable destroys the spawned model. The ok button passes the ship
 * to the stored callback, switches view through MainViewManager and points the new view's prev at
 * the levels view. The share button sends the ship's English name to FacebookController.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// View that presents a newly unlocked ship to the user.
/// </summary>
public class ShipUnlockView : BaseView {
    /// <summary>
    /// Played through PlayEffect, so nothing sounds when effects are switched off.
    /// </summary>
    public AudioSource unlockEffect;

    /// <summary>
    /// The instance created by UnlockShipView, which OnDisable destroys.
    /// </summary>
    private GameObject shipObj;
    
    /// <summary>
    /// Label which holds own name of the ship;
    /// </summary>
    public UILabel characterTitle;

    /// <summary>
    /// Parent object for the ship view.
    /// </summary>
    public GameObject characterRoot;


    /// <summary>
    /// Defines delegate for moving to the next scene.
    /// </summary>
    /// <param name="shipItem">Current selected ship</param>
    public delegate void CallbackHandler(Ship shipItem);

    /// <summary>
    /// Set only by UnlockShipView and null before that, so the ok button then skips the callback.
    /// </summary>
    private Ship unlockedShip;
    private CallbackHandler onCreateButtonClick;

    /// <summary>
    /// Names of the ships in English.
    /// </summary>
    private Dictionary<string, string> englishNames = new Dictionary<string, string>() {
            {"Ship_2", "Valkyrie"},
            {"Ship_3", "Minbari"},
            {"Ship_4", "Sulaco"},
            {"Ship_5", "Timbrimi"},
            {"Ship_6", "Serenity"},
            {"Ship_7", "Nostromo"}
        };

    /// <summary>
    /// On click callback for the Ship buttons.
    /// </summary>
    public virtual CallbackHandler onGreateClick {
        get {
            return onCreateButtonClick;
        }
        set {
            onCreateButtonClick = value;
        }
    }

    protected override void OnEnable() {
        base.OnEnable();

        unlockEffect.PlayEffect();
    }

    protected override void OnDisable() {
        base.OnDisable();

        // Removes the spawned model so the next showing starts without it.
        Destroy(shipObj);
    }

    /// <summary>
    /// Shows the unlocked ship model and its name.
    /// </summary>
    /// <param name="ship">Unlocked ship</param>
    /// <param name="onGreateClickButton">On click callback for the ok button</param>
    public void UnlockShipView(Ship ship, CallbackHandler onGreateClickButton = null) {
        // A null ship returns at once, leaving any earlier ship and callback in place.
        if (ship == null) {
            return;
        }

        // A null argument keeps the callback already assigned rather than clearing it.
        if (onGreateClickButton != null) {
            onGreateClick = onGreateClickButton;
        }

        unlockedShip = ship;

        // The work name is both the Resources path and the key for the localization and
        // englishNames lookups.
        GameObject shipPrefab = (GameObject)Resources.Load(ship.shipData.workName);
        shipObj = (GameObject)Instantiate(shipPrefab);
        // Setting parent keeps the world transform and so changes localScale, which is why the
        // prefab's own scale is read first.
        Vector3 currentShipScale = shipObj.transform.localScale;
        shipObj.transform.parent = characterRoot.transform;
        shipObj.transform.localRotation = Quaternion.identity;
        // RotateAround changes both position and rotation, but the next line overwrites position,
        // so only the 20 degree tilt remains.
        shipObj.transform.RotateAround(characterRoot.transform.position, Vector3.left, 20);
        shipObj.transform.localPosition = new Vector3(0.0f, 0.0f, -1000);
        // A prefab scale of 1 becomes 3 under the root.
        shipObj.transform.localScale = currentShipScale * 3.0f;
        UpdateShipInfo(ship);
    }

    private void UpdateShipInfo(Ship ship) {
        // For example, work name Ship_2 gives the key lbl_Ship_2_name.
        characterTitle.text = Localization.Get("lbl_" + ship.shipData.workName + "_name");
    }
        
    /// <summary>
    /// Handles onClick event from the ok button.
    /// </summary>
    public void OnGreateButtonClick() {
        if (onGreateClick != null && unlockedShip != null) {
            onGreateClick(unlockedShip);
        }
        MainViewManager.Instance.OnShipViewEvent();
        // The view that is current after OnShipViewEvent gets levelsView as its prev.
        MainViewManager.Instance.GetCurrentView().GetComponent<BaseView>().prev = MainViewManager.Instance.levelsView;
    }

    public void OnShareButtonClick() {
        // Only the six work names in englishNames can be shared, and any other key makes the
        // indexer throw KeyNotFoundException.
        FacebookController.Instance.ShareShipStory(englishNames[unlockedShip.shipData.workName]);
    }
}
