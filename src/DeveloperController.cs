/*
 * Developer-only controls. One button unlocks every character, buys every ship and marks levels
 * completed through the singleton managers. Other handlers toggle the build/FPS overlay, show or
 * hide the log, and start a level whose number is typed into a label. When enabled, a checkbox is
 * set from a stored preference.
 */
using UnityEngine;

public class DeveloperController : MonoBehaviour
{
    public GameObject buildAndFPS;
    public UIToggle checkerAutoConsume;

    /// <summary>
    /// Runs the three unlock steps one after another, each through its own manager singleton.
    /// </summary>
    public void OnClickButoon()
    {
        UnlockAllCharacters();
        BuyAllShip();
        MarkAllLevelAsCompleted();
    }

    private void UnlockAllCharacters()
    {
        PlayersController.Instance.UnlockAllCharacter();
    }

    private void BuyAllShip()
    {
        ShipsController.Instance.BuyAllShip();
    }

    private void MarkAllLevelAsCompleted()
    {
        // The argument passed to CompleteAllLevel is a literal.
        LevelStateManager.Instance.CompleteAllLevel(10000);
    }

    public void OnActivateShowBuildAndFPS()
    {
        if (buildAndFPS != null)
        {
            buildAndFPS.SetActive(!buildAndFPS.activeSelf);
        }
    }

    public void OnShowLog()
    {
        Logger.Instance.ShowLog();
    }

    public void OnHideLog()
    {
        Logger.Instance.HideLog();
    }

    public void OnCompleteAllTransaction()
    {
    }

    public void OnCompleteAllTransactionForce()
    {
    }

    void OnEnable()
    {
        // The box is checked only when the stored value is exactly 1; a missing key reads as 0, so
        // it starts unchecked.
        checkerAutoConsume.isChecked = PlayerPrefs.GetInt("AutoConsumeAllTrans") == 1 ? true : false;
    }

    public void LoadDevLevel(UILabel label)
    {
        if (label == null || string.IsNullOrEmpty(label.text))
        {
            return;
        }
        int result;
        // Text like "abc" fails to parse and the method returns silently; "12" opens level 12 only
        // if GetLevel returns a non-null level.
        bool isResult = int.TryParse(label.text, out result);

        if (!isResult) return;

        LevelData level = LevelManager.Instance.GetLevel(result);

        if (level != null)
        {
            MainViewManager.Instance.OnGameViewEvent(level);
        }
    }
}
