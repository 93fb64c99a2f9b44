/*
 * Score settings: base step and burn points plus a per-object step/burn list, with built-in
 * defaults. FromJson overrides only the keys present; ToJsonObject writes only values that differ
 * from DEFAULT.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ScoreData : JsonInterface
{
    /// <summary>
    /// Reference values that ToJsonObject compares against.
    /// </summary>
    public static readonly ScoreData DEFAULT = new ScoreData();

    public List<ObjectScoreData> objList;
    public int step = 10;
    public int burn = 30;

    public ScoreData()
    {
        objList = new List<ObjectScoreData>();
        objList.Add(new ObjectScoreData("Shifter", 100, 150));
        objList.Add(new ObjectScoreData("Cleaner", 100, 150));
        objList.Add(new ObjectScoreData("Tiler", 50, 150));
        objList.Add(new ObjectScoreData("Portal", 50, 100));
        objList.Add(new ObjectScoreData("Joker", 50, 100));
        objList.Add(new ObjectScoreData("Bomb", 100, 150));
        objList.Add(new ObjectScoreData("Filler", 50, 150));
        objList.Add(new ObjectScoreData("Megajump", 150, 100));
        objList.Add(new ObjectScoreData("Energetic", 150, 100));
        // ScoreCounter looks this entry up as "Alien_1".
        objList.Add(new ObjectScoreData("Alien", 150, 100));
        objList.Add(new ObjectScoreData("Eater", 100, 150));
        objList.Add(new ObjectScoreData("Swaper", 100, 150));
        objList.Add(new ObjectScoreData("Painter", 100, 150));
        objList.Add(new ObjectScoreData("Ball", 100, 150));
        objList.Add(new ObjectScoreData("Ghost", 100, 150));
    }

    public override void FromJson(Hashtable json)
    {
        if (json.Contains("frstep")) step = json.GetInt32("frstep");
        if (json.Contains("frburn")) burn = json.GetInt32("frburn");

        // Replaces the whole list rather than merging it with the defaults.
        if (json.Contains("ObjectsScore")) objList = ((ArrayList)json["ObjectsScore"]).toList<ObjectScoreData>();
    }

    public override void ToJsonObject(Hashtable json)
    {
        if (step != DEFAULT.step) json["frstep"] = step;
        if (burn != DEFAULT.burn) json["frburn"] = burn;

        // Compares list references: each instance builds its own list, so every instance other
        // than DEFAULT writes its list even when the contents match.
        if (objList != DEFAULT.objList) json["ObjectsScore"] = objList;
    }
}
