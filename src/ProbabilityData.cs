/*
 * Holds a fill percentage and a list of per-object probability entries, stores them under tp and
 * op with defaults omitted, and makes a deep copy in Clone.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using P31RestKit;

[Serializable]
public class ProbabilityData : JsonInterface
{
	public int filledPersent;
	public List<ObjectProbabilityData> objList;

    public ProbabilityData()
    {
		// objList is non-null after construction, which the foreach in Clone depends on. FromJson
		// may later replace it with the parsed list.
		objList = new List<ObjectProbabilityData>();
    }
	
	public static readonly	ProbabilityData DEFAULT	= new ProbabilityData();
	
	public override void		FromJson(Hashtable json)
	{
		if (json.Contains("tp")) filledPersent = MiniJsonExtensions.GetInt32(json, "tp");
		if (json.Contains("op")) objList = MiniJsonExtensions.toList<ObjectProbabilityData>((ArrayList)json["op"]);
	}
	override public void 	ToJsonObject(Hashtable json)
	{
		if (filledPersent != DEFAULT.filledPersent) json["tp"] = filledPersent;
		// Compared by reference to DEFAULT's own list, so op is written for every other instance,
		// even when the list is empty.
		if (objList != DEFAULT.objList) json["op"] = objList;
	}
	
	public ProbabilityData Clone()
	{
		ProbabilityData pdata = new ProbabilityData();
		pdata.filledPersent = this.filledPersent;
		foreach (var objprob in this.objList)
		{
			pdata.objList.Add(objprob.Clone());
		}

		return pdata;
	}
}
