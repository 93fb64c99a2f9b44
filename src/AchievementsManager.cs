/*
 * Keeps the achievement counters in PlayerPrefs (one per AchievementParameters value) and, when a
 * counter reaches an achievement's amount, reports that achievement as complete through Social.
 * The achievements (platform id, counter, amount) are set on the scene object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The single instance survives scene loads; the counters themselves live in PlayerPrefs, not on
/// this object.
/// </summary>
public class AchievementsManager : MonoBehaviour
{
    [Serializable]
    public class Achievement
    {
        /// <summary>
        /// Platform achievement id handed to Social.ReportProgress.
        /// </summary>
        public string id;
        public AchievementParameters parameter;
        /// <summary>
        /// Threshold the counter must reach; with the default of 1, the first increment completes
        /// the achievement.
        /// </summary>
        public int amount = 1;
    }

    public List<Achievement> achievements = new List<Achievement>();

    private static AchievementsManager _instance;

    public static AchievementsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The first lookup searches the loaded scene, and it stays null if no such object
                // exists.
                _instance = GameObject.FindObjectOfType(typeof(AchievementsManager)) as AchievementsManager;
            }
            return _instance;
        }
    }

    void Awake()
    {
        // The Instance getter may already have stored this object before Awake runs, hence the ==
        // this case. Any later copy destroys its whole GameObject.
        if (_instance == null || _instance == this)
        {
            DontDestroyOnLoad(this.gameObject);
            _instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    static string Key(AchievementParameters parameter)
    {
        // For example, BOMB_COUNT_PASSED is stored under "achievement_BOMB_COUNT_PASSED", since
        // the enum prints as its name.
        return "achievement_" + parameter;
    }

    static int Value(AchievementParameters parameter)
    {
        // A counter that was never set reads as 0.
        return PlayerPrefs.GetInt(Key(parameter), 0);
    }

    public void IncrementParameterValue(AchievementParameters parameter, int value = 1)
    {
        int before = Value(parameter);
        int after = before + value;
        PlayerPrefs.SetInt(Key(parameter), after);
        // Each increment is written to disk at once.
        PlayerPrefs.Save();

        foreach (Achievement achievement in achievements)
        {
            // A report fires only when this call crosses the threshold. With amount 5, going from
            // 4 to 5 reports, but the next increment starts at 5 and does not. A jump from 3 by 10
            // also reports once. Every achievement sharing this counter is checked on its own.
            if (achievement.parameter == parameter && before < achievement.amount && after >= achievement.amount)
            {
                string id = achievement.id;
                // 100.0 marks the achievement fully complete; the callback only logs the outcome.
                Social.ReportProgress(id, 100.0, success => Debug.Log("Achievement " + id + (success ? " reported" : " not reported")));
            }
        }
    }

    public int UnachievedAchievementAmount()
    {
        int count = 0;
        foreach (Achievement achievement in achievements)
        {
            // Counts achievements whose counter is still below amount, whatever the platform
            // answered; an empty list gives 0.
            if (Value(achievement.parameter) < achievement.amount)
            {
                count++;
            }
        }
        return count;
    }
}
