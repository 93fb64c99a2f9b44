/*
 * Computes points for moving onto a tile (step) and for burning it. A lazily built singleton reads
 * GameSettings.scoreData and maps each object's runtime type, found through ObjectManager by name,
 * to its step and burn values, adding Crystal with the base step and zero burn. CountStep and
 * CountBurn sum those values over a tile's objects and can show the result on the tile.
 * ShowObjectScore chooses which floating score to show when the player moves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScoreCounter
{
    public class Param
    {
        public Param()
        {
            Step = 0;
            Burn = 0;
        }

        public Param(int step, int burn)
        {
            Step = step;
            Burn = burn;
        }

        public Int32 Step { get; set; }

        public Int32 Burn { get; set; }
    }

    /// <summary>
    /// Keyed by exact runtime type; an object whose type is not a key adds nothing.
    /// </summary>
    private Dictionary<Type, Param> scores = new Dictionary<Type, Param>();
    private int step;
    private int burn;

    private static ScoreCounter instance;
    private ScoreCounter()
    {
        ScoreData scoreData = GameSettings.scoreData;

        step = scoreData.step;
        burn = scoreData.burn;

        ObjectScoreData crysalData = new ObjectScoreData("Crystal", step, 0);
        foreach (ObjectScoreData data in scoreData.objList)
        {
            if (data.name == "Alien")
            {
                // This renames the entry inside GameSettings.scoreData itself, so the list keeps
                // "Alien_1" afterwards.
                data.name += "_1";
            }
            // Dictionary.Add throws if two names resolve to the same type.
            scores.Add(ObjectManager.Instance.GetBaseObjectByName(data.name).GetType(), new Param(data.step, data.burn));
        }
        // Crystal's step equals the base step and its burn is 0.
        scores.Add(ObjectManager.Instance.GetBaseObjectByName("Crystal").GetType(), new Param(crysalData.step, crysalData.burn));
    }

    public static ScoreCounter Instance
    {
        get
        {
            if (instance == null)
                instance = new ScoreCounter();

            return instance;
        }
    }

    public Int32 CountStep(Tile tile, Boolean showScore = false, Boolean underPlayer = false, Boolean showNow = false)
    {
        int result = 0;
        foreach (BaseObject obj in tile.GetObjects())
        {
            Type type = obj.GetType();
            if (scores.ContainsKey(type))
            {
                result += scores[type].Step;
            }
        }
        // showNow only changes the last ShowScore argument (false when set, true otherwise); a
        // total of 0 is never shown.
        if (showNow)
        {
            if (showScore && result != 0)
                tile.ShowScore(result, underPlayer, false);
        }
        else
        {
            if (showScore && result != 0)
                tile.ShowScore(result, underPlayer, true);
        }
        return result;
    }

    public Int32 CountFreeStep()
    {
        return step;
    }

    /// <summary>
    /// Without showScore the tile is not inspected and only the base step is returned.
    /// </summary>
    public Int32 CountFreeStep(Tile tile, Boolean showScore = false, Boolean waitPlayer = true)
    {
        return showScore ? this.ShowObjectScore(tile, waitPlayer) : step;
    }
    
    /// <summary>
    /// Returns the base step, plus CountStep for aliens 1 and 4 and for tiles whose objects score.
    /// Crystal, aliens 2 and 3, and tiles whose objects score nothing only show a label. With base
    /// 10 and objects scoring 100, it shows 100 and returns 110.
    /// </summary>
    private int ShowObjectScore(Tile tile, Boolean waitPlayer = true)
    {
        int totalScore = step;
        if (tile.HasObject(Crystal.Filter))
        {
            tile.ShowScore(step, true, waitPlayer);
        }
        else if (tile.HasObject(Alien.Filter))
        {
            Alien alien = tile.GetObject<Alien>();
            if (alien.alienNumber == 2)
            {
                tile.ShowScore("+" + alien.GetReward(), true, Localization.Get("lbl_x_moves"), waitPlayer);
            }
            else if (alien.alienNumber == 3)
            {
                tile.ShowScore("+" + alien.GetReward(), true, Localization.Get("lbl_y_seconds"), waitPlayer);
            }
            else if (alien.alienNumber == 1)
            {
                totalScore += this.CountStep(tile, true, true);
            }
            else if (alien.alienNumber == 4)
            {
                totalScore += this.CountStep(tile, true, true);
            }
        }
        else if (this.CountStep(tile, false) == 0 && step != 0)
        {
            tile.ShowScore(step, true, waitPlayer);
        }
        else
        {
            totalScore += this.CountStep(tile, true, true);
        }
        return totalScore;
    }

    public Int32 CountBurn(Tile tile, Int32 multiplier = 1, Boolean showScore = false)
    {
        // The multiplier is clamped to 1 or 2: 5 becomes 2 and 0 becomes 1.
        multiplier = Mathf.Clamp(multiplier, 1, 2);
        // Burn starts from the base value: base 30 plus one object with burn 150, doubled, gives
        // 360.
        int result = burn;
        foreach (BaseObject obj in tile.GetObjects())
        {
            Type type = obj.GetType();
            if (scores.ContainsKey(type))
            {
                result += scores[type].Burn;
            }
        }
        if (showScore && result != 0)
        {
            tile.ShowScore(result * multiplier, false, false);
        }
        return result * multiplier;
    }
}
