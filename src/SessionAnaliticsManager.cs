/*
 * Tracks a play session for analytics. On Start it increments a persisted session count, stamps
 * the start time and zeroes the shared counters. On quit it records the duration in whole minutes
 * and the missing energy, then fires the sessionEnd trigger.
 */
using UnityEngine;
using System;

public class SessionAnaliticsManager : MonoBehaviour {

	public AnaliticsEventTrigger	sessionEnd; // Session Duration

	void Start(){
		ClearSessionData ();
	}

	void OnApplicationQuit(){
		ReportSessionEnd ();
	}

	void ReportSessionEnd ()
	{
		// The cast truncates toward zero, so a 90 second session reports 1 minute.
		GameAnaliticsParametrProcessor.SessionDurationMin = (int)(DateTime.Now - GameAnaliticsParametrProcessor.SessionStartTime).TotalMinutes;
		GameAnaliticsParametrProcessor.EnergyMissing 	= EnergySystem.GetMaxEnergy() - EnergySystem.Instance.currentEnergy;

		sessionEnd.TriggerEvent();
	}

	void ClearSessionData() {
		//Session Number
		int sessionNumber = PlayerPrefs.GetInt ("sessionNumber", 0);
		// Pre-increment stores the new count, so the first session is number 1.
		PlayerPrefs.SetInt ("sessionNumber", ++sessionNumber);
		GameAnaliticsParametrProcessor.SessionNumber = sessionNumber;
		GameAnaliticsParametrProcessor.SessionStartTime = DateTime.Now;
		
		// All counters to zero
		GameAnaliticsParametrProcessor.LevelTry 				= 0;
		GameAnaliticsParametrProcessor.LevelsComplete 			= 0;
		GameAnaliticsParametrProcessor.SessionDurationMin 		= 0;
		GameAnaliticsParametrProcessor.SaveMeUsed 				= 0;
		GameAnaliticsParametrProcessor.HighestLevelComplete 	= 0;
		GameAnaliticsParametrProcessor.EnergyMissing 			= 0;
	}
}
