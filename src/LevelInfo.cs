/*
 * One level of the friends map: the level id and the friends who have reached it.
 */
using System.Collections.Generic;

public class LevelInfo
{
    public int levelId;
    public List<PlayerInfo> players = new List<PlayerInfo>();
}
