/*
 * Signs the player in and out of Facebook through the device plug-in, keeps the friends' levels
 * for the map and sends scores and stories. Login broadcasts "FacebookLoginStarted", then either
 * "OnAuthentication"(true) and opens the LoginCompletePopup, or "NoFacebookPermissions" when the
 * account refuses. A session the plug-in kept is restored at start without the popup. Logout
 * broadcasts "OnAuthentication"(false). Each friend stands on the highest level they have a score
 * on; "OnFriendmapLeaderboardsUpdated" follows every friends load. The signed-in account id is
 * kept in the "currentUser" PlayerPrefs key.
 */
using System.Collections.Generic;
using UnityEngine;

public class FacebookController : MonoBehaviour
{
    private const string currentUserKey = "currentUser";
    private static FacebookController _instance;
    private static bool isAuthenticated;

    public GameObject loginCompletePopup;
    [HideInInspector]
    public string currentFacebookId;

    private List<LevelInfo> friendLevels = new List<LevelInfo>();

    public static FacebookController Instance
    {
        get { return _instance; }
    }

    public static bool IsAuthenticated
    {
        get { return isAuthenticated; }
    }

    void Awake()
    {
        if (_instance)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            isAuthenticated = false;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        if (_instance == this && Facebook.instance.isSessionValid)
        {
            OnAuthenticated();
        }
    }

    public void Login()
    {
        if (isAuthenticated)
        {
            return;
        }
        Messenger.Broadcast("FacebookLoginStarted");
        Facebook.instance.login(OnLogin);
    }

    public void Logout()
    {
        Facebook.instance.logout();
        isAuthenticated = false;
        currentFacebookId = null;
        friendLevels.Clear();
        PlayerPrefs.DeleteKey(currentUserKey);
        PlayerPrefs.Save();
        Messenger.Broadcast<bool>("OnAuthentication", false);
    }

    private void OnLogin(bool granted)
    {
        if (!granted)
        {
            Messenger.Broadcast("NoFacebookPermissions");
            return;
        }
        OnAuthenticated();
        GameObject popup = NGUITools.AddChild(PopupStack.Instance.gameObject, loginCompletePopup);
        PopupStack.Instance.OpenPopup(popup);
    }

    private void OnAuthenticated()
    {
        isAuthenticated = true;
        currentFacebookId = Facebook.instance.user.id;
        PlayerPrefs.SetString(currentUserKey, currentFacebookId);
        PlayerPrefs.Save();
        Messenger.Broadcast<bool>("OnAuthentication", true);
        Facebook.instance.getFriends(OnFriendsLoaded);
    }

    private void OnFriendsLoaded(List<Facebook.Account> friends)
    {
        friendLevels.Clear();
        foreach (Facebook.Account friend in friends)
        {
            int level = 0;
            foreach (int scoredLevel in friend.scores.Keys)
            {
                level = Mathf.Max(level, scoredLevel);
            }
            if (level == 0)
            {
                continue;
            }
            LevelInfo info = friendLevels.Find(l => l.levelId == level);
            if (info == null)
            {
                info = new LevelInfo { levelId = level };
                friendLevels.Add(info);
            }
            info.players.Add(new PlayerInfo { facebookId = friend.id });
        }
        Messenger.Broadcast("OnFriendmapLeaderboardsUpdated");
    }

    /// <summary>
    /// Levels with friends whose zero-based index lies in [start, end].
    /// </summary>
    public IEnumerable<LevelInfo> GetFriendsRange(int start, int end)
    {
        return friendLevels.FindAll(l => l.levelId - 1 >= start && l.levelId - 1 <= end);
    }

    public void UpdateUserScore(int level, int score)
    {
        Facebook.instance.postScore(level, score);
    }

    public void ShareBestScoreStory(int level, int score)
    {
        Share("best_score", level + " " + score);
    }

    public void ShareAllLevelsCompleted(int levelsAmount)
    {
        Share("all_levels_completed", levelsAmount.ToString());
    }

    public void ShareShipStory(string shipName)
    {
        Share("ship", shipName);
    }

    public void ShareCharacterStory(string characterName)
    {
        Share("character", characterName);
    }

    /// <summary>
    /// Sharing needs a session, so a signed-out player is asked to log in first.
    /// </summary>
    private void Share(string story, string value)
    {
        Login();
        if (isAuthenticated)
        {
            Facebook.instance.share(story, value);
        }
    }
}
