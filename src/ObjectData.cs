/*
 * Stores an object's name, facing direction and power, and maps them to keys n, d and p, omitting
 * values that equal DEFAULT. Clone copies all three fields, and RotateAndFlip reorients the
 * direction in place.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using P31RestKit;

[Serializable]
public class ObjectData : JsonInterface
{
	public string						name;
	public BaseObject.ObjectDirection	direction;
	public int							power;

	public override void		FromJson(Hashtable json)
	{
		if (json.Contains("n")) name = (string)json["n"];
		if (json.Contains("d")) direction = (BaseObject.ObjectDirection)MiniJsonExtensions.GetInt32(json, "d");
		if (json.Contains("p")) power = MiniJsonExtensions.GetInt32(json, "p");
	}
	override public void 	ToJsonObject(Hashtable json)
	{
		if (name != DEFAULT.name)				json["n"] = name;
		if (direction != DEFAULT.direction)		json["d"] = direction;
		if (power != DEFAULT.power) 			json["p"] = power;
	}
	
	public static readonly	ObjectData DEFAULT	= new ObjectData();
	
	public ObjectData			Clone()
	{
		return new ObjectData
		{
			name		= this.name,
			direction	= this.direction,
			power		= this.power
		};
	}
	
	/// <summary>
	/// The flips apply to the current direction first, and the rotation is added afterwards.
	/// Swapping that order gives different results for flipped objects. A horizontal flip swaps
	/// only EAST and WEST, and a vertical flip swaps only NORTH and SOUTH; other directions pass
	/// through unchanged.
	/// </summary>
	public void				RotateAndFlip(BaseObject.ObjectDirection direction, bool flipVertical, bool flipHorizontal)
	{
		if (flipHorizontal)
		{
			if (this.direction == BaseObject.ObjectDirection.EAST)
				this.direction =  BaseObject.ObjectDirection.WEST;
			else
			if (this.direction == BaseObject.ObjectDirection.WEST)
				this.direction =  BaseObject.ObjectDirection.EAST;
		}
		if (flipVertical)
		{
			if (this.direction == BaseObject.ObjectDirection.NORTH)
				this.direction =  BaseObject.ObjectDirection.SOUTH;
			else
			if (this.direction == BaseObject.ObjectDirection.SOUTH)
			this.direction =  BaseObject.ObjectDirection.NORTH;
		}
		
		// The parameter shadows the field, hence this.direction. The integer sum of both
		// directions goes to Loop(4); for example, 3 + 2 passes 5.
		this.direction = (BaseObject.ObjectDirection)((int)this.direction + (int)direction).Loop(4);
	}
}
