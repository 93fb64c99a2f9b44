/*
 * Keeps the open popups in the order they were opened and puts each new one above the views and
 * the popups under it. Closing takes the top one away (hides it through Popup.Hide and destroys
 * it; the reused level start popup is only switched off). It also owns the shared popups: the OK
 * message, the blocker that waits on purchases, the level start popup, the tutorial popup with its
 * circle and row/column square, and the shade shown behind popups.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the popup stack in the popups list, newest last, and routes every read through OpenPopups
/// so entries destroyed elsewhere are pruned first. OpenPopup and Close are the two paths every
/// other method ends in: opening sets the panel depth from the stack size and turns the shade on or
/// off, while closing clears the blocker reference, hides the popup and turns the shade off once
/// the stack is empty. The blocker, level start and tutorial step fields track single shared popups
/// so each of them exists at most once.
/// </summary>
public class PopupStack : MonoBehaviour
{
    public GameObject confirmPopupPrefab;
    public GameObject blockerPopupPrefab;
    public GameObject tutorialPopupPrefab;
    public CircleTutorialController tutorialCircle;
    public SquareTutorialController tutorialSquare;
    public GameObject simpleShader;
    /// <summary>
    /// Base depth for popup panels; each opened popup gets popupDepth plus ten times the stack
    /// size, so with 100 the first popup gets 110 and a second one 120.
    /// </summary>
    public int popupDepth = 100;

    /// <summary>
    /// The top popup is the last entry, and entries can be destroyed objects until OpenPopups
    /// removes them.
    /// </summary>
    private List<GameObject> popups = new List<GameObject>();
    /// <summary>
    /// Non-null only while the blocker is open; Close clears it so the next ShowBlocker builds a
    /// new one.
    /// </summary>
    private GameObject blocker;
    /// <summary>
    /// Created once by OpenLevelStartPopup and kept as a child, so later levels reuse the same
    /// object.
    /// </summary>
    private LevelStartPopup levelStartPopup;
    /// <summary>
    /// The last tutorial step popup, closed by NewTutorialPopup before the next one is added.
    /// </summary>
    private GameObject tutorialStep;

    private static PopupStack _instance;
    public static PopupStack Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(PopupStack)) as PopupStack;
            }
            return _instance;
        }
    }

    public static GameObject CurrentPopup
    {
        get
        {
            // OpenPopups runs first, so the index below points at a live popup and an emptied
            // stack returns null.
            if (Instance == null || Instance.OpenPopups().Count == 0)
            {
                return null;
            }
            return Instance.popups[Instance.popups.Count - 1];
        }
    }

    public static bool popupsOpen
    {
        get { return PopupsOpenCount() > 0; }
    }

    public static int PopupsOpenCount()
    {
        return Instance == null ? 0 : Instance.OpenPopups().Count;
    }

    void Awake()
    {
        if (_instance == null || _instance == this)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Drops popups destroyed by someone else.
    private List<GameObject> OpenPopups()
    {
        popups.RemoveAll(p => p == null);
        return popups;
    }

    public void OpenPopup(GameObject popupObject)
    {
        OpenPopup(popupObject, null);
    }

    public void OpenPopup(GameObject popupObject, Callback onShown)
    {
        if (popupObject == null)
        {
            return;
        }
        // Removing first moves a popup that is already open to the top instead of listing it
        // twice; with A and B open, reopening A leaves the order B, A.
        OpenPopups().Remove(popupObject);
        popups.Add(popupObject);
        UIPanel panel = popupObject.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.depth = popupDepth + popups.Count * 10;
        }
        popupObject.SetActive(true);
        Popup popup = popupObject.GetComponent<Popup>();
        if (simpleShader != null)
        {
            // The shade follows the newest popup; a popup object without a Popup component keeps
            // the shade on.
            simpleShader.SetActive(popup == null || popup.useSimpleShader);
        }
        if (popup != null)
        {
            // Show is called after SetActive, so the popup is active when it starts showing.
            popup.Show();
        }
        if (onShown != null)
        {
            onShown();
        }
    }

    public void ClosePopup()
    {
        if (OpenPopups().Count > 0)
        {
            Close(popups[popups.Count - 1]);
        }
    }

    public void ClosePopup<T>() where T : Component
    {
        // FindLast takes the highest popup of that type, which need not be the top one.
        GameObject popupObject = OpenPopups().FindLast(p => p.GetComponent<T>() != null);
        if (popupObject != null)
        {
            Close(popupObject);
        }
    }

    public bool IsPopupOpen<T>() where T : Component
    {
        return OpenPopups().Exists(p => p.GetComponent<T>() != null);
    }

    public void CloseAllPopup()
    {
        // Each Close removes its entry, so the loop ends; popups close from the top down.
        while (OpenPopups().Count > 0)
        {
            Close(popups[popups.Count - 1]);
        }
    }

    private void Close(GameObject popupObject)
    {
        // The entry leaves the list before Hide and Destroy, so the shade check below counts only
        // the remaining popups.
        popups.Remove(popupObject);
        if (popupObject == blocker)
        {
            blocker = null;
        }
        Popup popup = popupObject.GetComponent<Popup>();
        if (popup != null)
        {
            popup.Hide();
        }
        if (levelStartPopup != null && popupObject == levelStartPopup.gameObject)
        {
            // Only deactivated, because the level start popup is reused.
            popupObject.SetActive(false);
        }
        else
        {
            Destroy(popupObject);
        }
        // The shade is only turned off when no popup is left; closing the top popup does not
        // reapply the shade choice of the popup beneath it.
        if (simpleShader != null && popups.Count == 0)
        {
            simpleShader.SetActive(false);
        }
    }

    public void OpenLevelStartPopup(LevelData data)
    {
        if (levelStartPopup == null)
        {
            levelStartPopup = NGUITools.AddChild(gameObject, MainViewManager.Instance.levelStartPopup).GetComponent<LevelStartPopup>();
        }
        else
        {
            // An open level start popup is closed first, so it is initialised again and pushed
            // back onto the top.
            CloseLevelStartPopup();
        }
        levelStartPopup.InitializePopup(data);
        OpenPopup(levelStartPopup.gameObject);
    }

    public void CloseLevelStartPopup()
    {
        if (levelStartPopup != null && OpenPopups().Contains(levelStartPopup.gameObject))
        {
            Close(levelStartPopup.gameObject);
        }
    }

    public void ShowMessage(string message)
    {
        ConfirmPopup popup = NGUITools.AddChild(gameObject, confirmPopupPrefab).GetComponent<ConfirmPopup>();
        popup.LocalizeTexts = false;
        popup.text = message;
        OpenPopup(popup.gameObject);
    }

    public void ShowBlocker()
    {
        // Only one blocker exists at a time; repeated calls while it is open do nothing, and a
        // single HideBlocker removes it.
        if (blocker == null)
        {
            blocker = NGUITools.AddChild(gameObject, blockerPopupPrefab);
            OpenPopup(blocker);
        }
    }

    public void HideBlocker()
    {
        if (blocker != null)
        {
            Close(blocker);
        }
    }

    // Requests wait behind the same blocker as purchases.
    public void CloseRequestBlocker(Request request)
    {
        HideBlocker();
    }

    public void HideSimpleShader()
    {
        if (simpleShader != null)
        {
            simpleShader.SetActive(false);
        }
    }

    // Info on a board object (InfoMarker, first meeting with an object).
    public void OpenTutorialPopup(BaseObject target, bool isClose)
    {
        OpenTutorialPopup(target, Vector3.zero, false, isClose, null);
    }

    public void OpenTutorialPopup(BaseObject target, Vector3 popupPosition, bool withButton, bool isClose, TutorialPopup.CallbackClosePopup onClose)
    {
        TutorialPopup popup = NewTutorialPopup(popupPosition);
        popup.nextButton.SetActive(withButton);
        popup.UpdateTutorialInf(target, isClose, onClose);
        OpenTutorial(popup);
    }

    // A tutorial step: a message placed at popupPosition, the circle round targetPosition when
    // showCircle, a next button that calls onNext, and optionally an icon with a description.
    public void OpenTutorialPopup(string message, Vector3 popupPosition, Vector3 targetPosition, bool showCircle, int circleSize, bool withButton,
        TutorialPopup.CallbackClosePopup onNext = null, bool isClose = false, TutorialPopup.CallbackClosePopup onClose = null, string imgName = null, string description = null)
    {
        // The circle is set up before the popup is built, and it stays hidden when showCircle is
        // false.
        TutorialCircle(showCircle, targetPosition, circleSize, true);
        TutorialPopup popup = NewTutorialPopup(popupPosition);
        // Only this overload records the step, which is why a later step replaces it.
        tutorialStep = popup.gameObject;
        popup.nextButton.SetActive(withButton);
        popup.UpdateTutorialInf(message, targetPosition, isClose, onClose, withButton, onNext, imgName, description);
        OpenTutorial(popup);
    }

    // A tutorial leaves the board in view: no shade behind it.
    private void OpenTutorial(TutorialPopup popup)
    {
        OpenPopup(popup.gameObject);
        // Runs after OpenPopup, which may have just turned the shade on.
        HideSimpleShader();
    }

    // A new tutorial popup takes the place of the open tutorial step; object infos stack.
    private TutorialPopup NewTutorialPopup(Vector3 popupPosition)
    {
        // The check goes through OpenPopups, so a step that was already closed or destroyed is not
        // closed a second time.
        if (tutorialStep != null && OpenPopups().Contains(tutorialStep))
        {
            Close(tutorialStep);
        }
        GameObject popupObject = NGUITools.AddChild(gameObject, tutorialPopupPrefab);
        popupObject.transform.localPosition = popupPosition;
        return popupObject.GetComponent<TutorialPopup>();
    }

    public void TutorialCircle(bool show, Vector3 position, int size, bool pulse)
    {
        // Visibility follows show; position, size and pulse are only updated while the circle is
        // shown.
        tutorialCircle.gameObject.SetActive(show);
        if (show)
        {
            tutorialCircle.transform.position = position;
            tutorialCircle.SetSizeCircle(size);
            if (pulse)
            {
                tutorialCircle.ActivateTweenScale();
            }
            else
            {
                tutorialCircle.DiactivateTweenScale();
            }
        }
    }

    public void CloseTutorialCircle()
    {
        tutorialCircle.gameObject.SetActive(false);
    }

    public void ActivateTutorialSqare(bool show, Tile tile, bool isRow, bool pulse)
    {
        tutorialSquare.gameObject.SetActive(show);
        if (show)
        {
            // The square is sized from the tile and whether a row or a column is highlighted.
            tutorialSquare.SetSizeSquare(tile, isRow);
            if (pulse)
            {
                tutorialSquare.ActivateTweenScale();
            }
            else
            {
                tutorialSquare.DiactivateTweenScale();
            }
        }
    }

    public void CloseSquareTutorial()
    {
        tutorialSquare.gameObject.SetActive(false);
    }
}
