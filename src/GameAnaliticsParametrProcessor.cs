/*
 * Shared values for the analytics events: the current level's figures, filled when a level ends,
 * and the session's counters.
 */
using System;

public static class GameAnaliticsParametrProcessor
{
    // Level
    public static int LevelNumber;
    public static int LevelDurationSec;
    public static int MovesMade;
    public static int LinesBurned;
    public static int MovesLeft;
    public static int LinesLeft;
    public static bool NotLineObjectivesLeft;
    public static int UserScore;
    public static int SecToBlocked;
    public static int SaveMeUsed;
    public static bool FirstMegaJump;
    public static bool FirstSaveMoves;
    public static bool FirstSaveTime;
    public static int FirstMegaJumpCount;
    public static int FirstSaveMovesCount;
    public static int FirstSaveTimeCount;

    // Session
    public static int SessionNumber;
    public static DateTime SessionStartTime = DateTime.Now;
    public static int SessionDurationMin;
    public static int LevelTry;
    public static int LevelsComplete;
    public static int HighestLevelComplete;
    public static int EnergyMissing;
    public static string MenuScene;
}
