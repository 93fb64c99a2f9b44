/*
 * Base for creature-like objects: a tile is reachable when it is not void, the player is not on
 * it and, once force fields and crystals are excluded, no objects remain on it.
 */
using System;

public class MovableObject : BaseObject
{
    public override bool CanMoveTo(Tile tile)
    {
        return
            !tile.IsVoid &&
            Player.Instance.GetTile() != tile &&
            tile.CountObjectsWithout(ForceField.Filter, Crystal.Filter) <= 0;
    }

    public static bool Filter(BaseObject obj)
    {
        return obj is MovableObject;
    }

    public static bool OppositeFilter(BaseObject obj)
    {
        return !Filter(obj);
    }

    public override String Action()
    {
        return Localization.Get("lbl_action_creature");
    }
}
