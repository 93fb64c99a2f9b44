using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Text;
using P31RestKit;

/// <summary>
/// Class for storing score data
/// score consists of 3 parts:
///     - name (type) of object
///     - score for step
///     - score for burn
/// </summary>

[Serializable]
public class ObjectScoreData : JsonInterface
{
	public string	name = string.Empty;
	public int		step;
	public int		burn;
	
	public ObjectScoreData() { }
	
	public ObjectScoreData(string n, int s, int b)
	{
		name 	= n;
		step 	= s;
		burn 	= b;
	}
	
	public static readonly	ObjectScoreData DEFAULT	= new ObjectScoreData();

	public override void		FromJson(Hashtable json)
	{
		if (json.Contains("n")) name = MiniJsonExtensions.GetString(json, "n");
		if (json.Contains("step")) step = MiniJsonExtensions.GetInt32(json, "step");
		if (json.Contains("burn")) burn = MiniJsonExtensions.GetInt32(json, "burn");
	}
	override public void 	ToJsonObject(Hashtable json)
	{
		if (name != DEFAULT.name) json["n"] = name;
		if (step != DEFAULT.step) json["step"] = step;
		if (burn != DEFAULT.burn) json["burn"] = burn;
	}
}
