/*
 * Pairs an object name with an integer weight under keys n and v. An empty name and a zero weight
 * are left out on write and read back as those same initial values, and Clone copies both fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Text;
using P31RestKit;

[Serializable]
public class ObjectProbabilityData : JsonInterface
{
	public string name = string.Empty;
	public int prob;
	
	public override void		FromJson(Hashtable json)
	{
		if (json.Contains("n")) name = MiniJsonExtensions.GetString(json, "n");
		if (json.Contains("v")) prob = MiniJsonExtensions.GetInt32(json, "v");
	}
	override public void 	ToJsonObject(Hashtable json)
	{
		if (name != DEFAULT.name) 		json["n"] = name;
		if (prob != DEFAULT.prob) 		json["v"] = prob;
	}
	
	public static readonly	ObjectProbabilityData DEFAULT	= new ObjectProbabilityData();
	
	public ObjectProbabilityData Clone()
	{
		return new ObjectProbabilityData
		{
			name	= this.name,
			prob	= this.prob
		};
	}

}
