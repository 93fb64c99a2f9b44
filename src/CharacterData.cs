/*
 * Serializable record of one character: a presence flag, a name, an unlock level, an energy cap,
 * bonus moves, time and mega-jump values, a free flag and a sku string. FromJson reads only the
 * keys that are present and keeps current values otherwise. ToJsonObject writes only the fields
 * that differ from DEFAULT, a parameterless instance holding zeroes and empty strings. A round
 * trip therefore keeps all values while leaving defaults out.
 */
using UnityEngine;
using System;
using System.Collections;

public class CharacterData : JsonInterface {
	public static readonly CharacterData DEFAULT = new CharacterData();

	public int isPresentInGame;
	public string workName = string.Empty;
	public int levelAvailable;
	public int maxEnergy;
	public int bonusMoves;
	public int bonusTime;
	public int bonusMegaJump;
	public int isFree;
	public string sku = string.Empty;

	public CharacterData() {
	}

	/// <summary>
	/// Positional constructor used for the built-in character table; the arguments follow the field
	/// order.
	/// </summary>
	public CharacterData (int characterIsPresentInGame, string characterWorkName, int characterLevelAvailable, int characterMaxEnergy, int characterBonusMoves
						  , int characterBonusTime, int characterBonusMegaJump, int characterIsFree, string characterSku) {

		isPresentInGame = characterIsPresentInGame;
		workName = characterWorkName;
		levelAvailable = characterLevelAvailable;
		maxEnergy = characterMaxEnergy;
		bonusMoves = characterBonusMoves;
		bonusTime = characterBonusTime;
		bonusMegaJump = characterBonusMegaJump;
		isFree = characterIsFree;
		sku = characterSku;
	}

	public override void FromJson (Hashtable json)
	{
		if(json.Contains("IsPresentInGame"))
			isPresentInGame = (int)json["IsPresentInGame"];
		if(json.Contains("WorkName"))
			workName = (string)json["WorkName"];
		if(json.Contains("LevelAvailable"))
			levelAvailable = (int)json["LevelAvailable"];
		if(json.Contains("MaxEnergy"))
			maxEnergy = (int)json["MaxEnergy"];
		if(json.Contains("BonusMoves"))
			bonusMoves = (int)json["BonusMoves"];
		if(json.Contains("BonusTime"))
			bonusTime = (int)json["BonusTime"];
		if(json.Contains("BonusMegaJump"))
			bonusMegaJump = (int)json["BonusMegaJump"];
		if(json.Contains("IsFree"))
			isFree = (int)json["IsFree"];
		if(json.Contains("Sku"))
			sku = (string)json["Sku"];
	}
	
	public override void ToJsonObject (Hashtable json)
	{
	if(isPresentInGame != DEFAULT.isPresentInGame)
		json["IsPresentInGame"] = isPresentInGame;
	// Strings compare by value, so an empty workName or sku is not written.
	if(workName != DEFAULT.workName)
		json["WorkName"] = workName;
	if(levelAvailable != DEFAULT.levelAvailable)
		json["LevelAvailable"] = levelAvailable;
	if(maxEnergy != DEFAULT.maxEnergy)
		json["MaxEnergy"] = maxEnergy;
	if(bonusMoves != DEFAULT.bonusMoves)
		json["BonusMoves"] = bonusMoves;
	if(bonusTime != DEFAULT.bonusTime)
		json["BonusTime"] = bonusTime;
	if(bonusMegaJump != DEFAULT.bonusMegaJump)
		json["BonusMegaJump"] = bonusMegaJump;
	if(isFree != DEFAULT.isFree)
		json["IsFree"] = isFree;
	if(sku != DEFAULT.sku)
		json["Sku"] = sku;
	} 

}
