/*
 * Serializable board with a width, a height and tiles, read from and written to the short keys
 * "w", "h" and "ts". FromJson keeps the current value for any missing key. ToJsonObject writes a
 * size only when it differs from DEFAULT, so a 6 by 6 board omits "w" and "h".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HexGameEngine.General;
using MeltaRa.Utillities;

[Serializable]
public class BoardData : JsonInterface
{
	public static readonly BoardData DEFAULT = new BoardData();

	public int width = 6;
	public int height = 6;
	public List<TileData> tiles = new List<TileData>(); 

	public override void FromJson (Hashtable json)
	{
		if(json.Contains("w"))
			width = (int)json["w"];
		if(json.Contains("h"))
			height = (int)json["h"];
		if(json.Contains("ts"))
			tiles = ((ArrayList)json["ts"]).toList<TileData>();
	}

	public override void ToJsonObject (Hashtable json)
	{
		if(width != DEFAULT.width)
			json["w"] = width;
		if(height != DEFAULT.height)
			json["h"] = height;
		// Compares list references, not contents, so any instance other than DEFAULT writes its
		// tiles, even an empty list.
		if(tiles != DEFAULT.tiles)
			json["ts"] = tiles;
	}

	public BoardData Clone() {
		BoardData res = new BoardData ();
		res.width = width;
		res.height = height;

		foreach (TileData tile in tiles) {
			res.tiles.Add (tile.Clone ());
		}

		return res;
	}

	public void RotateAndFlip(BaseObject.ObjectDirection direction, bool flipVertical, bool flipHorizontal) {
		// A quarter turn swaps the dimensions, so a 6 by 8 board becomes 8 by 6. The swap runs
		// before the tile loop so each tile receives the new width and height.
		if (direction == BaseObject.ObjectDirection.EAST || direction == BaseObject.ObjectDirection.WEST) {
			int temp = width;
			width = height;
			height = temp;
		}

		foreach (TileData tile in tiles) {
			tile.RotateAndFlip (direction, flipVertical, flipHorizontal, width, height);
		}
	}

}
