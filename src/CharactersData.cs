/*
 * Holds the character list. The constructor seeds six built-in entries whose unlock levels rise
 * from 1 to 48. Loaded JSON replaces the whole list rather than merging into it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using HexGameEngine.General;
using MeltaRa.Utillities;


public class CharactersData : JsonInterface {
	public static readonly CharactersData DEFAULT = new CharactersData();
	
	public List<CharacterData> charecterList;

	public CharactersData() {
		charecterList = new List<CharacterData> ();
		// Argument order: presence flag, name, unlock level, max energy, bonus moves, bonus time,
		// bonus mega jump, free flag, sku. The first two characters are free and have no sku.
		charecterList.Add (new CharacterData (1, "Characte_1", 1, 10, 0, 0, 0, 1, string.Empty)); 
		charecterList.Add (new CharacterData (1, "Characte_2", 10, 15, 0, 0, 0, 1, string.Empty)); 
		charecterList.Add (new CharacterData (1, "Characte_3", 17, 20, 2, 0, 0, 0, "char.3")); 
		charecterList.Add (new CharacterData (1, "Characte_4", 25, 25, 0, 15, 0, 0, "char.4")); 
		charecterList.Add (new CharacterData (1, "Characte_5", 35, 25, 0, 25, 2, 0, "char.5")); 
		charecterList.Add (new CharacterData (1, "Characte_6", 48, 30, 5, 0, 3, 0, "char.6")); 
	}
	
	public override void FromJson (Hashtable json)
	{
		if(json.Contains("CharacterData"))
			charecterList = ((ArrayList)json["CharacterData"]).toList<CharacterData>();
	}
	
	public override void ToJsonObject (Hashtable json)
	{
		// Reference comparison: every instance other than DEFAULT builds its own list, so the list
		// is always written.
		if(charecterList != DEFAULT.charecterList)
			json["CharacterData"] = charecterList;
	} 

}
