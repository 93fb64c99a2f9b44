/*
 * One design event set up on an object (save-me, energy fill, blocked, pause, session end...).
 * TriggerEvent reads the chosen parameters from GameAnaliticsParametrProcessor as they are at that
 * moment and logs the event through AnaliticsManager.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each component reports one event. eventName goes unchanged to every analytics service. The
/// chosen parameters are read only when TriggerEvent runs, so the values are the ones current at
/// that call.
/// </summary>
public class AnaliticsEventTrigger : MonoBehaviour
{
    public string eventName;
    /// <summary>
    /// Order in this list does not matter, because the values are keyed by name. Listing the same
    /// member twice gives one entry, since the later write overwrites the earlier one.
    /// </summary>
    public List<AnaliticsParameters> parameters = new List<AnaliticsParameters>();

    public void TriggerEvent()
    {
        // Stays null when no parameters are chosen. The services then receive null, not an empty
        // dictionary.
        Dictionary<string, string> values = null;
        if (parameters.Count > 0)
        {
            values = new Dictionary<string, string>();
            foreach (AnaliticsParameters parameter in parameters)
            {
                // The key is the enum member's name, for example movesMade becomes "movesMade".
                // Using the indexer instead of Add keeps duplicates from throwing.
                values[parameter.ToString()] = Value(parameter);
            }
        }
        // Instance is set only in AnaliticsManager's Awake, so a manager must exist before this
        // runs.
        AnaliticsManager.Instance.LogEvent(eventName, values);
    }

    static string Value(AnaliticsParameters parameter)
    {
        // Each case turns the current static value into text with ToString. Ints are written as
        // numbers and bools as "True" or "False".
        switch (parameter)
        {
            case AnaliticsParameters.levelIndex: return GameAnaliticsParametrProcessor.LevelNumber.ToString();
            case AnaliticsParameters.levelDurationSec: return GameAnaliticsParametrProcessor.LevelDurationSec.ToString();
            case AnaliticsParameters.movesMade: return GameAnaliticsParametrProcessor.MovesMade.ToString();
            case AnaliticsParameters.linesBurned: return GameAnaliticsParametrProcessor.LinesBurned.ToString();
            case AnaliticsParameters.movesLeft: return GameAnaliticsParametrProcessor.MovesLeft.ToString();
            case AnaliticsParameters.linesLeft: return GameAnaliticsParametrProcessor.LinesLeft.ToString();
            case AnaliticsParameters.notLineObjectivesLeft: return GameAnaliticsParametrProcessor.NotLineObjectivesLeft.ToString();
            case AnaliticsParameters.userScore: return GameAnaliticsParametrProcessor.UserScore.ToString();
            case AnaliticsParameters.secToBlocked: return GameAnaliticsParametrProcessor.SecToBlocked.ToString();
            case AnaliticsParameters.firstMegaJump: return GameAnaliticsParametrProcessor.FirstMegaJump.ToString();
            case AnaliticsParameters.firstSaveMoves: return GameAnaliticsParametrProcessor.FirstSaveMoves.ToString();
            case AnaliticsParameters.firstSaveTime: return GameAnaliticsParametrProcessor.FirstSaveTime.ToString();
            case AnaliticsParameters.saveMeUsed: return GameAnaliticsParametrProcessor.SaveMeUsed.ToString();
            case AnaliticsParameters.levelTry: return GameAnaliticsParametrProcessor.LevelTry.ToString();
            case AnaliticsParameters.levelsComplete: return GameAnaliticsParametrProcessor.LevelsComplete.ToString();
            case AnaliticsParameters.highestLevelComplete: return GameAnaliticsParametrProcessor.HighestLevelComplete.ToString();
            case AnaliticsParameters.sessionNumber: return GameAnaliticsParametrProcessor.SessionNumber.ToString();
            case AnaliticsParameters.sessionDurationMin: return GameAnaliticsParametrProcessor.SessionDurationMin.ToString();
            case AnaliticsParameters.energyMissing: return GameAnaliticsParametrProcessor.EnergyMissing.ToString();
            // menuScene and any unlisted member land here. MenuScene is already a string and is
            // returned as it is, whatever it holds.
            default: return GameAnaliticsParametrProcessor.MenuScene;
        }
    }
}
