/*
 * Keeps one leaderboard manager alive across scenes and forwards score reports and leaderboard
 * display to Unity's active social platform. Awake keeps the first instance and destroys later
 * copies, so Instance stays null until a manager has woken.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LeaderBoardsManager : MonoBehaviour
{
	private static LeaderBoardsManager _instance;				// экземпляр менеджера лидербордов
	
	public static LeaderBoardsManager Instance {
		get {
			return _instance;
		}
	}
	
	public string leaderboardAndroidID = string.Empty; 	// идентификатор лидерборда для android
	public string leaderboardiOSID = string.Empty; 		// идентификатор лидерборда для ios
	
	
	private void Awake()
	{
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad(gameObject);
		} else
			Destroy(gameObject);
	}
	
	public void OnAddLevelToLeaderBoard(int level)
	{
		// The level number is reported as the score; the callback only logs the outcome, and every
		// call here uses leaderboardAndroidID.
		Social.Active.ReportScore (level, leaderboardAndroidID, (success)=>{
			Debug.LogWarning(success ? "Reported score successfully" : "Failed to report score");
		});
	}
	
	public void OnShowLeaderBoard() {
		OnShowLeaderBoard(leaderboardAndroidID, TimeScope.AllTime);
	}

	public void OnShowLeaderBoard(TimeScope timeScope) {
		OnShowLeaderBoard(leaderboardAndroidID, timeScope);
	}

	void OnShowLeaderBoard(string leaderboardID, TimeScope timeScope) {
		Social.Active.ShowLeaderboardUI(leaderboardID, timeScope);
	}
}
