/*
 * Holds one named object requirement with an amount, stores them under keys n and v with default
 * values omitted, and copies both fields in Clone.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using P31RestKit;

/// <summary>
/// Class for storing condition's type (name) and amount (amount of destroys)
/// </summary>

[Serializable]
public class ObjectConditionData : JsonInterface
{
	public string name;
	public int amount;
	
	public override void		FromJson(Hashtable json)
	{
		// name is read by a direct cast, so a non-string value throws. DEFAULT.name is null, so
		// any non-null name is written.
		if (json.Contains("n")) name = (string)json["n"];
		if (json.Contains("v")) amount = MiniJsonExtensions.GetInt32(json, "v");
	}
	override public void 	ToJsonObject(Hashtable json)
	{
		if (name != DEFAULT.name) 		json["n"] = name;
		if (amount != DEFAULT.amount) 	json["v"] = amount;
	}
	
	public static readonly	ObjectConditionData DEFAULT	= new ObjectConditionData();
	
	public ObjectConditionData Clone()
	{
		return new ObjectConditionData
		{
			name	= this.name,
			amount	= this.amount
		};
	}
}
