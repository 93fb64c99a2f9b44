/*
 * The data part of the scene: the level progress manager counts the levels that ship with the
 * game, as its Inspector field would be set.
 */
using UnityEngine;

public static partial class MainScene
{
    static partial void SetupData()
    {
        built.Add(staging => Part<LevelStateManager>(staging).levelsAmount = ReadJson(Text("DataKeeper").text).Count);
    }
}
