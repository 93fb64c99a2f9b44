/*
 * Serializable description of one board tile: grid position, tile state and the objects on it.
 * JSON loading and saving handle only present or non-default fields, and Clone copies every object
 * into a fresh list. RotateAndFlip mirrors the position, turns it about the board centre by the
 * direction's angle, swaps vertical and horizontal bomb and filler names on quarter turns, then
 * passes the same transform to each object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TileData : JsonInterface
{
    public static readonly TileData DEFAULT = new TileData();

    public int x;
    public int y;
    public TileState state;
    public List<ObjectData> objects = new List<ObjectData>();

    public TileData() { }
	
	public override void FromJson(Hashtable json)
    {
        if (json.Contains("x")) x = (int)json["x"];
        if (json.Contains("y")) y = (int)json["y"];
        // The state is stored as an int and cast back to the enum.
        if (json.Contains("s")) state = (TileState)((int)json["s"]);

        if (json.Contains("os")) objects = ((ArrayList)json["os"]).toList<ObjectData>();
    }

    public override void ToJsonObject(Hashtable json)
    {
        if (x != DEFAULT.x) json["x"] = x;
        if (y != DEFAULT.y) json["y"] = y;
        if (state != DEFAULT.state) json["s"] = state;

        // Each instance gets a new list from the field initializer, so for any instance other than
        // DEFAULT the object list is always written.
        if (objects != DEFAULT.objects) json["os"] = objects;
    }

    /// <summary>
    /// Each object is copied through ObjectData.Clone into the clone's own list, so the two lists
    /// are not shared.
    /// </summary>
    public TileData Clone()
    {
        TileData data = new TileData();
        data.x = this.x;
        data.y = this.y;
        data.state = this.state;
        foreach (ObjectData objData in this.objects)
        {
            data.objects.Add(objData.Clone());
        }
        return data;
    }

    public void RotateAndFlip(BaseObject.ObjectDirection direction, Boolean flipVertical, Boolean flipHorizontal, Int32 boardWidth, Int32 boardHeight)
    {
        if(flipHorizontal)
        {
            // Mirrors across the board: with width 8, x 0 becomes 7 and x 7 becomes 0.
            x = boardWidth - x - 1;
        }
        if (flipVertical)
        {
            y = boardHeight - y - 1;
        }
        
        Vector2 p;
        // Any direction other than EAST, SOUTH or WEST leaves the position as mirrored.
        if (direction == BaseObject.ObjectDirection.EAST)
        {
            p = Rotate(new Vector2(x, y), boardWidth, boardHeight, Mathf.PI / 2f);
            // Rounding absorbs float error from sin and cos, for example 2.9999998 becomes 3.
            x = Mathf.RoundToInt(p.x);
            y = Mathf.RoundToInt(p.y);
            // A quarter turn swaps vertical and horizontal variants; the half turn for SOUTH keeps
            // them.
            foreach (ObjectData objData in objects)
            {
                switch (objData.name)
                {
                    case "BombVertical":
                        objData.name = "BombHorizontal";
                        break;
                    case "BombHorizontal":
                        objData.name = "BombVertical";
                        break;
                    case "FillerVertical":
                        objData.name = "FillerHorizontal";
                        break;
                    case "FillerHorizontal":
                        objData.name = "FillerVertical";
                        break;
                }
            }
        }
        else if (direction == BaseObject.ObjectDirection.SOUTH)
        {
            p = Rotate(new Vector2(x, y), boardWidth, boardHeight, Mathf.PI);
            x = Mathf.RoundToInt(p.x);
            y = Mathf.RoundToInt(p.y);
        }
        else if (direction == BaseObject.ObjectDirection.WEST)
        {
            p = Rotate(new Vector2(x, y), boardWidth, boardHeight, Mathf.PI * 1.5f);
            x = Mathf.RoundToInt(p.x);
            y = Mathf.RoundToInt(p.y);
            foreach (ObjectData objData in objects)
            {
                switch (objData.name)
                {
                    case "BombVertical":
                        objData.name = "BombHorizontal";
                        break;
                    case "BombHorizontal":
                        objData.name = "BombVertical";
                        break;
                    case "FillerVertical":
                        objData.name = "FillerHorizontal";
                        break;
                    case "FillerHorizontal":
                        objData.name = "FillerVertical";
                        break;
                }
            }
        }
        // Runs after the renames, so objects get the same direction and flips with their names
        // already swapped.
        foreach (ObjectData objData in objects)
        {
            objData.RotateAndFlip(direction, flipVertical, flipHorizontal);
        }
    }

    /// <summary>
    /// Doubles coordinates so the centre ((w-1)/2, (h-1)/2) becomes the integer point (w-1, h-1),
    /// then halves back. On a 4x4 board, (0,0) at π/2 becomes (0,6) doubled, so (0,3).
    /// </summary>
    private Vector2 Rotate(Vector2 point, Int32 width, Int32 height, Single angle)
    {
        Vector2 p = new Vector2(point.x * 2, point.y * 2);
        p = RotatePoint(width * 2 / 2 - 1, height * 2 / 2 - 1, angle, p);
        return new Vector2(p.x / 2f, p.y / 2f);
    }

    private Vector2 RotatePoint(Single cx, Single cy, Single angle, Vector2 p)
    {
        // Uses the negated angle, so with x right and y up a positive angle turns the point
        // clockwise: offset (-3,-3) becomes (-3,3).
        float s = Mathf.Sin(-angle);
        float c = Mathf.Cos(-angle);

        p.x -= cx;
        p.y -= cy;

        // rotate point 
        float xnew = p.x * c - p.y * s;
        float ynew = p.x * s + p.y * c;

        p.x = xnew + cx;
        p.y = ynew + cy;
        return p;
    }
}
