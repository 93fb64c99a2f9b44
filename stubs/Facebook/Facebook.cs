// Stand-in for the Facebook plug-in (`Facebook.instance`): one local account on this device and
// its friends, with their best scores per level, from friends.json beside this file. Login asks
// the account for its permissions and answers at once; the session is kept in PlayerPrefs, as the
// device keeps its token. Scores (best per level) are kept on the accounts in memory; shared
// stories are recorded in `stories` and logged. Pictures are blank textures, as all art is, named
// after their account.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class Facebook
{
    public class Account
    {
        public string id;
        public string name;
        public Dictionary<int, int> scores = new Dictionary<int, int>();
    }

    private const string sessionKey = "FacebookSession";

    public static Facebook instance = new Facebook();

    public Account user = new Account { id = "100001", name = "Local Player" };
    public List<Account> friends = Friends();
    // The account's answer to the permission request; a test may refuse.
    public bool grantsPermissions = true;
    public List<string> stories = new List<string>();

    public bool isSessionValid
    {
        get { return PlayerPrefs.GetString(sessionKey, string.Empty) == user.id; }
    }

    public void login(Action<bool> completion)
    {
        if (grantsPermissions)
        {
            PlayerPrefs.SetString(sessionKey, user.id);
            PlayerPrefs.Save();
        }
        Debug.Log("Facebook: login " + (grantsPermissions ? "granted" : "refused"));
        completion(grantsPermissions);
    }

    public void logout()
    {
        PlayerPrefs.DeleteKey(sessionKey);
        PlayerPrefs.Save();
    }

    public void postScore(int level, int score)
    {
        if (isSessionValid)
        {
            user.scores[level] = score;
            Debug.Log("Facebook: score " + score + " on level " + level);
        }
    }

    public void getFriends(Action<List<Account>> completion)
    {
        completion(isSessionValid ? new List<Account>(friends) : new List<Account>());
    }

    public void fetchSmallProfileImageForUserId(string userId, Action<Texture2D> completion)
    {
        Account account = userId == user.id ? user : friends.Find(f => f.id == userId);
        completion(account != null ? new Texture2D(50, 50) { name = account.name } : null);
    }

    private static List<Account> Friends()
    {
        using (Stream file = typeof(Facebook).Assembly.GetManifestResourceStream("friends.json"))
        {
            return JsonSerializer.Deserialize<List<Account>>(file, new JsonSerializerOptions { IncludeFields = true });
        }
    }

    public void share(string story, string value)
    {
        if (isSessionValid)
        {
            stories.Add(story + " " + value);
            Debug.Log("Facebook: shared " + story + " " + value);
        }
    }
}
