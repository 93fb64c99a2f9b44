/*
 * Persistent singleton holding each level's state and points in two dictionaries keyed by level
 * id, saved to PlayerPrefs as JSON of string pairs. Every setter writes the whole dictionary back
 * at once; SyncPrefs pushes memory to prefs, while PrefsUpdated reloads and notifies
 * onLevelStatesUpdated. Defaults for an empty prefs key come from LevelManager's level list, so
 * LevelManager must exist first. GetLevelState and SetState never leave level 1 LOCKED.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelStateManager : MonoBehaviour
{
	public delegate void OnLevelStatesUpdatedNotification();
	
	private static LevelStateManager	_instance;
	
	public OnLevelStatesUpdatedNotification onLevelStatesUpdated;
	
	public int levelsAmount = 170;
	
	Dictionary<int, int> scoreData = new Dictionary<int, int>();
	Dictionary<int, int> stateInfoData = new Dictionary<int, int>();
	
	public static LevelStateManager Instance
	{
		get 
		{ 				
			return _instance; 
		}
	}
	
	void Awake()
	{
		// Only the first instance loads and persists. _instance is set after loading, so Instance
		// is still null while the dictionaries load.
		if (_instance == null)
	    {
	        DontDestroyOnLoad(gameObject);
	 
	        scoreData = GetAllPointInfo();
			stateInfoData = GetAllStateInfo();
	 
	        _instance = this;
	    }
	    else
	    {
	        Destroy(gameObject);
	    }
	}
	
	void OnEnable()
	{
		Messenger.AddListener("SyncPrefs", OnSyncPrefs);
		Messenger.AddListener("PrefsUpdated", OnPrefsUpdated);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("SyncPrefs", OnSyncPrefs);
		Messenger.RemoveListener("PrefsUpdated", OnPrefsUpdated);
	}
	
	void OnSyncPrefs()
	{
		SetAllPointInfo(scoreData);
		SetAllStateInfo(stateInfoData);
	}
	
	void OnPrefsUpdated()
	{
		scoreData = GetAllPointInfo();
		stateInfoData = GetAllStateInfo();
		
		if (onLevelStatesUpdated != null) onLevelStatesUpdated();
	}
	
	/// <summary>
	/// A missing key defaults to enabled; ChangeCanUseStates stores 1 or -1.
	/// </summary>
	public bool CanUseStates()
	{
		return PlayerPrefs.GetInt("usePlayerHistory", 1) > 0;
	}
	
	public void ClearHistory()
	{
		ClearLevelPoint();
		ClearLevelState();
	}
	
	public void ChangeCanUseStates(bool use)
	{
		if (!use)
			PlayerPrefs.SetInt("usePlayerHistory", -1);
		else
			PlayerPrefs.SetInt("usePlayerHistory", 1);
		
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// An unknown level is added as LOCKED in memory only; level 1 found LOCKED is opened and saved
	/// through SetState.
	/// </summary>
	public NodeState GetLevelState(int level)
	{
		if (!stateInfoData.ContainsKey(level))
			stateInfoData.Add(level, (int)NodeState.LOCKED);
		
		NodeState state = (NodeState)stateInfoData[level];
		
		if (level == 1 && state == NodeState.LOCKED)
			SetState(level, NodeState.OPEN);
		
		return (NodeState)stateInfoData[level];
	}
	
	public void SetState(int level, NodeState state)
	{
		if (!stateInfoData.ContainsKey(level))
			stateInfoData.Add(level, (int)NodeState.LOCKED);
		
		if (level == 1 && state == NodeState.LOCKED)
			stateInfoData[level] = (int)NodeState.OPEN;
		else
			stateInfoData[level] = (int)state;
		
		SetAllStateInfo(stateInfoData);
	}
	
	/// <summary>
	/// int.MaxValue is ignored, and only a LOCKED level is opened, so OPEN or PASSED levels keep
	/// their state.
	/// </summary>
	public void SetUnlocked(int level)
	{
		if (level != int.MaxValue && GetLevelState(level) == NodeState.LOCKED)
			SetState(level, NodeState.OPEN);
	}
	
	/// <summary>
	/// An empty prefs string builds level 1 as OPEN and every other level as LOCKED, saves and
	/// returns that; otherwise the JSON is parsed, and a non-numeric entry makes int.Parse throw.
	/// </summary>
	public Dictionary<int, int> GetAllStateInfo()
	{
		string json = PlayerPrefs.GetString("levelStateInfo");
		
		if (json == string.Empty)
		{
			Dictionary<int, int> stateInfoData = new Dictionary<int, int>();
			
			foreach(LevelData d in LevelManager.Instance.levels)
			{
				if (d.id == 1)
					stateInfoData[d.id] = (int)NodeState.OPEN;
				else
					stateInfoData[d.id] = (int)NodeState.LOCKED;
			}
			
			SetAllStateInfo(stateInfoData);
			return stateInfoData;
		}
		else
		{	
			Hashtable hash = MiniJsonExtensions.hashtableFromJson(json);
			var dict = MiniJsonExtensions.HashtableToDictionary<string, string>(hash);
			return ToIntDictionary(dict);
		}
	}
	
	void SetAllStateInfo(Dictionary<int, int> levelStateInfo)
	{
		PlayerPrefs.SetString("levelStateInfo", MiniJSON.jsonEncode(ToStringDictionary(levelStateInfo)));
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Blanking the key sends the reload into the default-building branch.
	/// </summary>
	void ClearLevelState()
	{
		PlayerPrefs.SetString("levelStateInfo", string.Empty);
		PlayerPrefs.Save();
		
		stateInfoData = GetAllStateInfo();
	}
	
	public bool IsLastAvailable(int level)
	{
		NodeState state = GetLevelState(level);
		
		if (state == NodeState.OPEN)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Checks ids from Count down to 1 and returns the highest OPEN one; states {1: PASSED, 2:
	/// OPEN, 3: LOCKED} give 2. Ids above Count are not checked.
	/// </summary>
	public int GetLastOpened()
	{
		for (int i = stateInfoData.Count; i > 0; i--)
		{
			if (GetLevelState(i) == NodeState.OPEN)
				return i;
		}
		
		return levelsAmount;
	}
	
	public bool IsLevelPassed(int level)
	{
		NodeState state = GetLevelState(level);
		
		if (state == NodeState.PASSED)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// A missing level is added with 0 in memory only, while defaults built from empty prefs use
	/// -1.
	/// </summary>
	public int GetLevelPoints(int level)
	{
		if (!scoreData.ContainsKey(level))
			scoreData.Add(level, 0);
		
		return scoreData[level];
	}
	
	public void SetPoints(int level, int value)
	{
		scoreData[level] = value;
		
		SetAllPointInfo(scoreData);
	}
	
	/// <summary>
	/// Same load-or-default pattern as GetAllStateInfo, with every known level defaulting to -1
	/// points.
	/// </summary>
	public Dictionary<int, int> GetAllPointInfo()
	{
		string json = PlayerPrefs.GetString("levelPointInfo");
		
		if (json == string.Empty)
		{
			Dictionary<int, int> scoreData = new Dictionary<int, int>();
			
			foreach(LevelData d in LevelManager.Instance.levels)
			{
				scoreData[d.id] = -1;
			}
			
			SetAllPointInfo(scoreData);
			return scoreData;
		}
		else
		{	
			Hashtable hash = MiniJsonExtensions.hashtableFromJson(json);
			var dict = MiniJsonExtensions.HashtableToDictionary<string, string>(hash);
			return ToIntDictionary(dict);
		}
	}
	
	void SetAllPointInfo(Dictionary<int, int> levelPointInfo)
	{
		PlayerPrefs.SetString("levelPointInfo", MiniJSON.jsonEncode(ToStringDictionary(levelPointInfo)));
		PlayerPrefs.Save();
	}
	
	void ClearLevelPoint()
	{
		PlayerPrefs.SetString("levelPointInfo", string.Empty);
		PlayerPrefs.Save();
		
		scoreData = GetAllPointInfo();
	}
	
	/// <summary>
	/// Pairs the i-th entry of LevelManager's list with level id i + 1, so the list must be in id
	/// order from 1; stops at levelsAmount or the list's end.
	/// </summary>
	public int StarsRemaining()
	{
		int stars = 0;
		
		for (int i = 0; i < levelsAmount; i++)
		{
			if (i >= LevelManager.Instance.levels.Count)
				break;
			
			stars += RemainingStarsOnLevel(LevelManager.Instance.levels[i], GetLevelPoints(i + 1));
		}
		
		return stars;
	}
	
	/// <summary>
	/// Counts unreached thresholds: with thresholds 100, 200 and 300, a score of 150 gives 2.
	/// </summary>
	int RemainingStarsOnLevel(LevelData data, int achieved)
	{
		int remainingStars = 0;
		
		if (achieved < data.score1)
			remainingStars++;
		
		if (achieved < data.score2)
			remainingStars++;
		
		if (achieved < data.score3)
			remainingStars++;
		
		return remainingStars;
	}
	
	Dictionary<int, int> ToIntDictionary(Dictionary<string, string> allInfo)
	{
		Dictionary<int, int> dict = new Dictionary<int, int>();
		
		foreach(var pair in allInfo)
		{	
			dict.Add(int.Parse(pair.Key), int.Parse(pair.Value));
		}
		
		return dict;
	}
	
	Dictionary<string, string> ToStringDictionary(Dictionary<int, int> allInfo)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		
		foreach(var pair in allInfo)
		{	
			dict.Add(pair.Key.ToString(), pair.Value.ToString());
		}
		
		return dict;
	}
	
	/// <summary>
	/// Sets ids 1 to scoreData.Count that exist in scoreData to PASSED with the given score, then
	/// saves both dictionaries once.
	/// </summary>
	public void CompleteAllLevel(int score = 10000)
	{
		NodeState state = NodeState.PASSED;
		
		for (int i = 1; i <= scoreData.Count; i++)
		{
			if (scoreData.ContainsKey(i))
			{
				scoreData[i] = score;
				
				if (!stateInfoData.ContainsKey(i))
					stateInfoData.Add(i, (int)NodeState.LOCKED);
				
				stateInfoData[i] = (int)state;
			}
		}
		
		SetAllStateInfo(stateInfoData);
		SetAllPointInfo(scoreData);
	}
}
