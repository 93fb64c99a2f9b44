/*
 * Decides when to open the Facebook login prompt for a player who is not authenticated. While
 * enabled, it listens through Messenger for authentication results and for the level view opening.
 * Opening the level view from the game, level-complete or level-failed view runs
 * TriggerFacebookPopup. A persisted flag records that the first prompt was shown, and an in-memory
 * game counter plus NextShow decide repeat prompts. Login is started by a coroutine after a short
 * delay.
 */
using System.Collections;
using UnityEngine;

public class FacebookControllerSyncPopup : MonoBehaviour
{
    private int currentValue;
    private bool startGame;
    private int isFacebookPopupShow;
    private int playedGame;
    private int[] countReturn = new int[2];
    private int index = 1;
    
    /// <summary>
    /// The setter writes PlayerPrefs only when the value changes; Start reads the key into the
    /// backing field so loading causes no write.
    /// </summary>
    private int IsFacebookPopupShow
    {
        get
        {
            return isFacebookPopupShow;
        }
        set
        {
            if (isFacebookPopupShow != value)
            {
                isFacebookPopupShow = value;
                PlayerPrefs.SetInt("ShowLoginPopup", isFacebookPopupShow);
                PlayerPrefs.Save();
            }
        }
    }

    private void Start()
    {
        isFacebookPopupShow = PlayerPrefs.GetInt("ShowLoginPopup", 0);
        startGame = true;
    }

    protected void OnEnable()
    {
        Messenger.AddListener<bool>("OnAuthentication", ResetFacebookPopupCounter);
        Messenger.AddListener("LevelViewOpen", OnLevelViewOpen);
    }

    protected void OnDisable()
    {
        Messenger.RemoveListener<bool>("OnAuthentication", ResetFacebookPopupCounter);
        Messenger.RemoveListener("LevelViewOpen", OnLevelViewOpen);
    }

    private void OnLevelViewOpen()
    {
        // startGame is set only in Start, so events arriving before Start are ignored.
        if (startGame == true)
        {
            if (MainViewManager.Instance != null)
            {
                if (MainViewManager.Instance.previousView != null)
                {
                    if ((MainViewManager.Instance.previousView == MainViewManager.Instance.levelCompleteView) || (MainViewManager.Instance.previousView == MainViewManager.Instance.levelFailedView) || (MainViewManager.Instance.previousView == MainViewManager.Instance.gameView))
                    {
                        TriggerFacebookPopup();
                    }
                }
            }
        }
    }

    private void ResetFacebookPopupCounter(bool authenticated)
    {
        // A failed or ended authentication resets the counter; a successful one marks the first
        // prompt as done.
        if (authenticated == false)
        {
            playedGame = 0;
        }
        else
        {
            IsFacebookPopupShow = 1;
        }
    }

    private void TriggerFacebookPopup()
    {
        if (!FacebookController.IsAuthenticated)
        {
            // First prompt: needs the configured level passed, no counted games, and the persisted
            // flag still 0.
            if (LevelStateManager.Instance.IsLevelPassed(GameSettings.facebookSyncAfterLevel) && playedGame == 0 && IsFacebookPopupShow == 0) //off
            {
                StartCoroutine(ShowFacebookPopup());
                playedGame = 1;
                IsFacebookPopupShow = 1;
                return;
            }

            if (IsFacebookPopupShow == 1) //open
            {
                playedGame++;
                // The prompt repeats only when the counter lands exactly on the value NextShow
                // returns.
                if (playedGame == NextShow(playedGame))
                {
                    StartCoroutine(ShowFacebookPopup());
                }
            }
        }
        else
        {
            playedGame = 0;
        }
    }

    private IEnumerator ShowFacebookPopup(float timeWait = 0.5f)
    {
        yield return new WaitForSeconds(timeWait);

        FacebookController.Instance.Login();
    }
    
    /// <summary>
    /// countReturn[0] stays 0 and countReturn[1] is set to the repeat count R; index is clamped to
    /// 1, so the running sum goes 0, R, 2R, and the result is the smallest multiple of R not below
    /// currentGame. With R = 3: game 2 gives 3 (no prompt), game 3 gives 3 (prompt), game 6 prompts
    /// again.
    /// </summary>
    private int NextShow(int currentGame)
    {
        countReturn[1] = GameSettings.facebookSyncRepeatLevels;
        currentValue = countReturn[0];
        index = 1;
        while (true)
        {
            if (currentGame > currentValue)
            {
                currentValue += countReturn[index];
                index += 1;
                if (index >= countReturn.Length - 1)
                {
                    index = countReturn.Length - 1;
                }
            }
            else
            {
                return currentValue;
            }
        }
    }
}
