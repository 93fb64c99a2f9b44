/*
 * Describes one level: its conditions, three score thresholds, the board, object probabilities,
 * random orientation flags, energy and a planet string. It maps these to short JSON keys and omits
 * any value equal to the static DEFAULT, so stored levels stay compact. Omitted keys keep their
 * field initializers on read, so scalar values survive a round trip. Clone makes an independent
 * copy, and RandomlyRotateAndFlip changes that copy's board in place.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using P31RestKit;

[Serializable]
public class LevelData : JsonInterface
{
	public int id = 0;
	
	// conditions
    public int makeNSteps = 0;
    public int burnNLines = 0;
    public int earnNPoints = 0;
    public int finishLevelUnderNSeconds = 0;
    public int finishLevelUnderNSteps = 0;
	public List<ObjectConditionData> objectsCondition = new List<ObjectConditionData>();
    public int score1 = 0;
    public int score2 = 0;
    public int score3 = 0;

	public BoardData board = new BoardData();
	public ProbabilityData probability = new ProbabilityData();
	
	public bool randomRotation;
	public bool randomFlipVertical;
	public bool randomFlipHorizontal;
    
    public int energy = 0;
	public string planet = string.Empty;
	
	public override void		FromJson(Hashtable json)
	{
		if (json.Contains("id")) id = MiniJsonExtensions.GetInt32(json, "id");
		
		// conditions
        if (json.Contains("vc1")) makeNSteps = MiniJsonExtensions.GetInt32(json, "vc1");
        if (json.Contains("vc2")) burnNLines = MiniJsonExtensions.GetInt32(json, "vc2");
        if (json.Contains("vc3")) earnNPoints = MiniJsonExtensions.GetInt32(json, "vc3");
        if (json.Contains("vc4")) finishLevelUnderNSeconds = MiniJsonExtensions.GetInt32(json, "vc4");
        if (json.Contains("vc5")) finishLevelUnderNSteps = MiniJsonExtensions.GetInt32(json, "vc5");
        // vc6 must be an array, and b and pt must be objects, or the casts throw. Each replaces
        // the initial instance instead of filling it.
        if (json.Contains("vc6")) objectsCondition = MiniJsonExtensions.toList<ObjectConditionData>((ArrayList)json["vc6"]);

        if (json.Contains("b")) board = MiniJsonExtensions.toObject<BoardData>((Hashtable)json["b"]);
        if (json.Contains("pt")) probability = MiniJsonExtensions.toObject<ProbabilityData>((Hashtable)json["pt"]);

		if (json.Contains("sr1")) score1 = MiniJsonExtensions.GetInt32(json, "sr1");
		if (json.Contains("sr2")) score2 = MiniJsonExtensions.GetInt32(json, "sr2");
		if (json.Contains("sr3")) score3 = MiniJsonExtensions.GetInt32(json, "sr3");
		
		// Read by direct (bool) casts, so rr, rfh and rfv must be JSON booleans; a number there
		// throws InvalidCastException.
		if (json.Contains("rr")) randomRotation = (bool)json["rr"];
		if (json.Contains("rfh")) randomFlipHorizontal = (bool)json["rfh"];
		if (json.Contains("rfv")) randomFlipVertical = (bool)json["rfv"];
		
		if (json.Contains("eg")) energy = MiniJsonExtensions.GetInt32(json, "eg");
		if (json.Contains("pn")) planet = MiniJsonExtensions.GetString(json, "pn");
	}
	override public void 		ToJsonObject(Hashtable json)
	{
		// A field is written only when it differs from DEFAULT. For example, score2 = 0 is omitted
		// and reads back as 0 from its initializer.
		if (id != DEFAULT.id) json["id"] = id;
		
		// conditions
		if (makeNSteps 				!= DEFAULT.makeNSteps) 				json["vc1"] = makeNSteps;
		if (burnNLines 				!= DEFAULT.burnNLines) 				json["vc2"] = burnNLines;
		if (earnNPoints				!= DEFAULT.earnNPoints)				json["vc3"] = earnNPoints;
		if (finishLevelUnderNSeconds!= DEFAULT.finishLevelUnderNSeconds)json["vc4"] = finishLevelUnderNSeconds;
		if (finishLevelUnderNSteps 	!= DEFAULT.finishLevelUnderNSteps)	json["vc5"] = finishLevelUnderNSteps;
		// objectsCondition and probability are compared by reference, and DEFAULT owns separate
		// instances, so for any other LevelData these keys are written even when empty.
		if (objectsCondition 		!= DEFAULT.objectsCondition) 		json["vc6"] = objectsCondition;
		
        if (board 	!= DEFAULT.board) json["b"] = board;
        if (probability != DEFAULT.probability) json["pt"] = probability;
		if (score1 != DEFAULT.score1) json["sr1"] = score1;
		if (score2 != DEFAULT.score2) json["sr2"] = score2;
		if (score3 != DEFAULT.score3) json["sr3"] = score3;
		
		if (randomRotation 			!= DEFAULT.randomRotation) 			json["rr"] = randomRotation;
		if (randomFlipHorizontal 	!= DEFAULT.randomFlipHorizontal)	json["rfh"] = randomFlipHorizontal;
		if (randomFlipVertical 		!= DEFAULT.randomFlipVertical)		json["rfv"] = randomFlipVertical;
		
		if (energy != DEFAULT.energy) json["eg"] = energy;
		if (planet != DEFAULT.planet) json["pn"] = planet;
	}
	
	/// <summary>
	/// Built from the field initializers alone and shared by every instance, so mutating it would
	/// shift what ToJsonObject omits.
	/// </summary>
	public static readonly	LevelData	DEFAULT	= new LevelData();
	
	/// <summary>
	/// Makes a deep copy: condition entries, board and probability are each cloned, so editing or
	/// rotating the copy leaves this level unchanged. Strings are shared because they are
	/// immutable.
	/// </summary>
	public LevelData			Clone()
	{
		LevelData data = new LevelData();
		data.id = id;
		// conditions
        data.makeNSteps = makeNSteps;
        data.burnNLines = burnNLines;
        data.earnNPoints = earnNPoints;
        data.finishLevelUnderNSeconds = finishLevelUnderNSeconds;
        data.finishLevelUnderNSteps = finishLevelUnderNSteps;
		foreach (var obj in objectsCondition)
		{
			data.objectsCondition.Add(obj.Clone());
		}
        data.board = board.Clone();
        data.probability = probability.Clone();
		data.score1 = score1;
		data.score2 = score2;
		data.score3 = score3;
		data.randomRotation = randomRotation;
		data.randomFlipVertical = randomFlipVertical;
		data.randomFlipHorizontal = randomFlipHorizontal;
		data.energy = energy;
		data.planet = planet;
		
		return data;
	}
	
	public void RandomlyRotateAndFlip()
	{
		// The integer overload of Random.Range excludes its maximum, so rotate is one of the
		// values 0 to 3 cast to ObjectDirection; without randomRotation it stays NORTH.
		BaseObject.ObjectDirection	rotate	= (this.randomRotation) ?
			(BaseObject.ObjectDirection)UnityEngine.Random.Range(0, 4) :
				BaseObject.ObjectDirection.NORTH;
		
		// The two flips use separate draws, each true about half the time.
		bool	flipV	= (this.randomFlipVertical) ? (UnityEngine.Random.value <	0.5f) : false;
		bool	flipH	= (this.randomFlipHorizontal) ? (UnityEngine.Random.value >	0.5f) : false;
		
		// Changes this board in place, so call this on a Clone when the stored level must stay as
		// loaded.
		this.board.RotateAndFlip(rotate, flipV, flipH);
	}
}
