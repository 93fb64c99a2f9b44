/*
 * The values an AnaliticsEventTrigger can attach to its event, each read from
 * GameAnaliticsParametrProcessor. The name of the member is the parameter's key.
 */
public enum AnaliticsParameters
{
    levelIndex,
    levelDurationSec,
    movesMade,
    linesBurned,
    movesLeft,
    linesLeft,
    notLineObjectivesLeft,
    userScore,
    secToBlocked,
    firstMegaJump,
    firstSaveMoves,
    firstSaveTime,
    saveMeUsed,
    levelTry,
    levelsComplete,
    highestLevelComplete,
    sessionNumber,
    sessionDurationMin,
    energyMissing,
    menuScene
}
