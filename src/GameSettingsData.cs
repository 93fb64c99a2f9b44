/*
 * Holds game-wide tuning values (many integers, one float and one bool) plus four nested data
 * objects, and converts them to and from a Hashtable form of JSON. Every field starts with an
 * in-code default. FromJson overwrites only the fields whose keys are present, so a partial
 * payload leaves the rest untouched. ToJsonObject writes every field back unconditionally, unlike
 * the level data classes, which skip default values. Most keys match their field names; the
 * exceptions are noted where they occur.
 */
using System;
using System.Collections;
using System.Linq;
using P31RestKit;
using UnityEngine;

/// <summary>
/// Nothing here checks ranges, so zero or negative values from the payload are stored exactly as
/// given.
/// </summary>
public class GameSettingsData : JsonInterface
{	
	/// <summary>
	/// Stored as a bool but carried in JSON as an integer: FromJson treats any non-zero value as
	/// true, and ToJsonObject writes it back as 1 or 0.
	/// </summary>
	public bool		showInAppPurchases;
    /// <summary>
    /// Has no initializer, so it stays 0 unless the payload has
    /// intellegentRandom_NonLineObjectsOnField, a key that differs from the field name.
    /// </summary>
    public int      intelegentNonLineObjectOnField;
	/// <summary>
	/// These initializers are the fallbacks used whenever the payload omits a key, so changing one
	/// only affects clients that never receive that key.
	/// </summary>
	public int      energyRebootTimeMin = 10;
	public int		megaJumpEnergyPrice = 1;
	public int		saveMeTimeFree = 3;
	public int		saveMeMovesFree = 3;
	public int      maxExtraCrystalsSpawn = 10;
	public int		movesToCrystals = 1;
	public int		secToCrystals = 10;
	public int		purchaseMovesQuantiy = 10;
	public int		purchaseSecondsQuantity = 30;
	
	public int		adsFirstLaunchDelay = 600;
	public int		adsCooldownDelay = 600;
	public int		adsGamesPlayedDelay = 3;
	public int		adsStartShowAfterLevel = 7;
	public int		adsEnergyReward = 1;
	public int		adsRewardableSequence = 5;
	
	/// <summary>
	/// These are integers even where the name reads like a flag, and they pass through both methods
	/// as plain numbers.
	/// </summary>
	public int pushTimerEnable = 1;
	public int pushTimerTime = 68400;
	public int pushEnergyFullEnable = 1;
	
	public int showRateUsAfterLevel = 8;
	public int amountAfterLastRateUs = 10;
	public int facebookLoginRewardInBozons = 2;
	public int facebookSyncAfterLevel = 15;
	public int facebookSyncRepeatLevels = 10;
	/// <summary>
	/// The only float setting, and the only value read with GetFloat instead of GetInt32.
	/// </summary>
	public float pressTileHintTime = 0.3f;
	/// <summary>
	/// Read and written under the key showTapjoyAfterLevel, so a payload that uses the field name
	/// tapjoyAfterLevel is ignored.
	/// </summary>
	public int tapjoyAfterLevel = 3;
	
	public int showArrowsLastLevel = 2;
	
	public int chartBoostSessionStart = 3;
	public int chartBoostAdDelayAtStart = 300;
	public int chartBoostTimeInterval = 240;
	public int chartBoostAdGamesPlayedCount = 5;
	public int purchaseTimeOut = 20;
	public int restoreTimeOut = 18;
    
    /// <summary>
    /// These three travel under intellegentRandom_MovesLeft, _TimeLeft and _NonLineObjectiveLeft.
    /// Renaming a field does not change its key, but editing a key string breaks the pairing
    /// between FromJson and ToJsonObject.
    /// </summary>
    public int intelegentMovesLeft = 10;
    public int intelegentTimeLeft = 15;
    public int intelegentObjectiveLeft = 2;

	/// <summary>
	/// Nested objects start as fresh instances, so they are not null before FromJson runs. A
	/// payload key replaces the whole object instead of merging into it.
	/// </summary>
	public ScoreData scoreData = new ScoreData();
	public CharactersData charactersData = new CharactersData();
	public ShipsData shipsData = new ShipsData();
	public OtherPurchasesData otherPurchasesData = new OtherPurchasesData();

	/// <summary>
	/// Each known key is read only when json.Contains it, so a missing key keeps the current value,
	/// including one set by an earlier call. Unknown keys are ignored. A present key with the wrong
	/// shape is not skipped: the Hashtable casts for nested objects throw InvalidCastException.
	/// </summary>
	public override void		FromJson(Hashtable json)
	{
		// Logs the whole incoming payload before any field changes.
		if (GameSettings.debugMode)
			Debug.Log (MiniJsonExtensions.toJson(json));

		if (json.Contains("energyRebootTimeMin")) 						energyRebootTimeMin = MiniJsonExtensions.GetInt32(json, "energyRebootTimeMin");
		if (json.Contains("megaJumpEnergyPrice")) 						megaJumpEnergyPrice = MiniJsonExtensions.GetInt32(json, "megaJumpEnergyPrice");
		if (json.Contains("saveMeTimeFree")) 							saveMeTimeFree = MiniJsonExtensions.GetInt32(json, "saveMeTimeFree");
		if (json.Contains("saveMeMovesFree")) 							saveMeMovesFree = MiniJsonExtensions.GetInt32(json, "saveMeMovesFree");
		if (json.Contains("maxExtraCrystalsSpawn")) 					maxExtraCrystalsSpawn = MiniJsonExtensions.GetInt32(json, "maxExtraCrystalsSpawn");
		if (json.Contains("movesToCrystals")) 							movesToCrystals = MiniJsonExtensions.GetInt32(json, "movesToCrystals");
		if (json.Contains("secToCrystals")) 							secToCrystals = MiniJsonExtensions.GetInt32(json, "secToCrystals");
		if (json.Contains("purchaseMovesQuantiy")) 						purchaseMovesQuantiy = MiniJsonExtensions.GetInt32(json, "purchaseMovesQuantiy");
		if (json.Contains("purchaseSecondsQuantity")) 					purchaseSecondsQuantity = MiniJsonExtensions.GetInt32(json, "purchaseSecondsQuantity");
		
		if (json.Contains("adsFirstLaunchDelay")) 						adsFirstLaunchDelay = MiniJsonExtensions.GetInt32(json, "adsFirstLaunchDelay");
		if (json.Contains("adsCooldownDelay")) 							adsCooldownDelay = MiniJsonExtensions.GetInt32(json, "adsCooldownDelay");
		if (json.Contains("adsGamesPlayedDelay")) 						adsGamesPlayedDelay = MiniJsonExtensions.GetInt32(json, "adsGamesPlayedDelay");
		if (json.Contains("adsStartShowAfterLevel")) 					adsStartShowAfterLevel = MiniJsonExtensions.GetInt32(json, "adsStartShowAfterLevel");
		if (json.Contains("adsEnergyReward")) 							adsEnergyReward = MiniJsonExtensions.GetInt32(json, "adsEnergyReward");
		if (json.Contains("adsRewardableSequence")) 					adsRewardableSequence = MiniJsonExtensions.GetInt32(json, "adsRewardableSequence");
		
		if (json.Contains("pushTimerEnable")) 							pushTimerEnable = MiniJsonExtensions.GetInt32(json, "pushTimerEnable");
		if (json.Contains("pushTimerTime")) 							pushTimerTime = MiniJsonExtensions.GetInt32(json, "pushTimerTime");
		if (json.Contains("pushEnergyFullEnable")) 						pushEnergyFullEnable = MiniJsonExtensions.GetInt32(json, "pushEnergyFullEnable");  
		
		if (json.Contains("showRateUsAfterLevel")) 						showRateUsAfterLevel = MiniJsonExtensions.GetInt32(json, "showRateUsAfterLevel");
		if (json.Contains("amountAfterLastRateUs")) 					amountAfterLastRateUs = MiniJsonExtensions.GetInt32(json, "amountAfterLastRateUs");

		if (json.Contains("showTapjoyAfterLevel")) 						tapjoyAfterLevel = MiniJsonExtensions.GetInt32(json, "showTapjoyAfterLevel");
		
		// Example: a payload value of 2 gives Convert.ToBoolean(2) == true, which ToJsonObject
		// later writes back as 1.
		if (json.Contains("showInAppPurchases")) 						showInAppPurchases = Convert.ToBoolean(MiniJsonExtensions.GetInt32(json, "showInAppPurchases"));
		
		if (json.Contains("facebookLoginRewardInBozons")) 				facebookLoginRewardInBozons = MiniJsonExtensions.GetInt32(json, "facebookLoginRewardInBozons");		
		
		if (json.Contains("pressTileHintTime")) 				        pressTileHintTime = MiniJsonExtensions.GetFloat(json, "pressTileHintTime");
		if (json.Contains("showArrowsLastLevel")) 				        showArrowsLastLevel = MiniJsonExtensions.GetInt32(json, "showArrowsLastLevel");
						
		if (json.Contains("facebookSyncAfterLevel")) 					facebookSyncAfterLevel = MiniJsonExtensions.GetInt32(json, "facebookSyncAfterLevel");
		if (json.Contains("facebookSyncRepeatLevels"))					facebookSyncRepeatLevels = MiniJsonExtensions.GetInt32(json, "facebookSyncRepeatLevels");
		
		if (json.Contains("chartBoostSessionStart"))					chartBoostSessionStart = MiniJsonExtensions.GetInt32(json, "chartBoostSessionStart");
		if (json.Contains("chartBoostAdDelayAtStart"))					chartBoostAdDelayAtStart = MiniJsonExtensions.GetInt32(json, "chartBoostAdDelayAtStart");
		if (json.Contains("chartBoostTimeInterval"))					chartBoostTimeInterval = MiniJsonExtensions.GetInt32(json, "chartBoostTimeInterval");
		if (json.Contains("chartBoostAdGamesPlayedCount"))				chartBoostAdGamesPlayedCount = MiniJsonExtensions.GetInt32(json, "chartBoostAdGamesPlayedCount");
		
		if (json.Contains("purchaseTimeOut"))							purchaseTimeOut = MiniJsonExtensions.GetInt32(json, "purchaseTimeOut");		
		if (json.Contains("restoreTimeOut"))							restoreTimeOut = MiniJsonExtensions.GetInt32(json, "restoreTimeOut");
		
		// The keys here are score, CharactersData, ShipsData and OtherPurchData. Each value must
		// be a JSON object, and toObject builds a new instance that replaces the default one.
		if (json.Contains("score"))										scoreData = MiniJsonExtensions.toObject<ScoreData>((Hashtable)json["score"]);
		if (json.Contains("CharactersData"))							charactersData = MiniJsonExtensions.toObject<CharactersData>((Hashtable)json["CharactersData"]);
		if (json.Contains("ShipsData"))									shipsData = MiniJsonExtensions.toObject<ShipsData>((Hashtable)json["ShipsData"]);
		if (json.Contains("OtherPurchData"))							otherPurchasesData = MiniJsonExtensions.toObject<OtherPurchasesData>((Hashtable)json["OtherPurchData"]);
        
        if (json.Contains("intellegentRandom_MovesLeft"))               intelegentMovesLeft = MiniJsonExtensions.GetInt32(json, "intellegentRandom_MovesLeft"); 
        if (json.Contains("intellegentRandom_TimeLeft"))                intelegentTimeLeft = MiniJsonExtensions.GetInt32(json, "intellegentRandom_TimeLeft");
        if (json.Contains("intellegentRandom_NonLineObjectsOnField"))   intelegentNonLineObjectOnField = MiniJsonExtensions.GetInt32(json, "intellegentRandom_NonLineObjectsOnField");
        if (json.Contains("intellegentRandom_NonLineObjectiveLeft"))    intelegentObjectiveLeft = MiniJsonExtensions.GetInt32(json, "intellegentRandom_NonLineObjectiveLeft");
    }
	/// <summary>
	/// Writes every setting regardless of its value, so the output always holds the full key set.
	/// The keys mirror FromJson exactly, including showTapjoyAfterLevel and the intellegentRandom_
	/// names, so a key changed in one method must be changed in the other.
	/// </summary>
	override public void 		ToJsonObject(Hashtable json)
	{
		json["energyRebootTimeMin"]		            			= energyRebootTimeMin;
		json["megaJumpEnergyPrice"]		            			= megaJumpEnergyPrice;
		json["saveMeTimeFree"]		            			    = saveMeTimeFree;
		json["saveMeMovesFree"]		            				= saveMeMovesFree;
		json["maxExtraCrystalsSpawn"]		            			= maxExtraCrystalsSpawn;
		json["movesToCrystals"]		            				    = movesToCrystals;
		json["secToCrystals"]		            				    = secToCrystals;
		json["purchaseMovesQuantiy"]		            			= purchaseMovesQuantiy;
		json["purchaseSecondsQuantity"]		            			= purchaseSecondsQuantity;
		
		json["adsFirstLaunchDelay"]		            				= adsFirstLaunchDelay;
		json["adsCooldownDelay"]		            				= adsCooldownDelay;
		json["adsGamesPlayedDelay"]		            				= adsGamesPlayedDelay;
		json["adsStartShowAfterLevel"]		            			= adsStartShowAfterLevel;
		json["adsEnergyReward"]		            					= adsEnergyReward;
		json["adsRewardableSequence"]		            			= adsRewardableSequence;
		
		json["pushTimerEnable"]											= pushTimerEnable;
		json["pushTimerTime"]											= pushTimerTime;
		json["pushEnergyFullEnable"]									= pushEnergyFullEnable;
		
		json["showRateUsAfterLevel"]		            			= showRateUsAfterLevel;
		json["amountAfterLastRateUs"]		            			= amountAfterLastRateUs;
		
		json["showTapjoyAfterLevel"]		            			= tapjoyAfterLevel;
		
		// Converts the bool back to 1 or 0 so that the GetInt32 read in FromJson can parse it.
		json["showInAppPurchases"]		            				= Convert.ToInt32(showInAppPurchases);
		
		json["showArrowsLastLevel"]                                 = showArrowsLastLevel;
		
		json["facebookLoginRewardInBozons"]    						= facebookLoginRewardInBozons;
		json["pressTileHintTime"]                                   = pressTileHintTime;
		json["facebookSyncAfterLevel"]    							= facebookSyncAfterLevel;
		json["facebookSyncRepeatLevels"]    						= facebookSyncRepeatLevels;
		
		json["chartBoostSessionStart"]    						    = chartBoostSessionStart;
		json["chartBoostAdDelayAtStart"]    						= chartBoostAdDelayAtStart;
		json["chartBoostTimeInterval"]    						    = chartBoostTimeInterval;
		json["chartBoostAdGamesPlayedCount"]    						= chartBoostAdGamesPlayedCount;
		
		json["purchaseTimeOut"]    						                = purchaseTimeOut;
		json["restoreTimeOut"]    						                = restoreTimeOut;
		
		// Nested objects are stored as instances, not as Hashtables, leaving their conversion to
		// whatever serializes this table.
		json["score"]    						                        = scoreData;
		json["CharactersData"]    						                = charactersData;
		json["ShipsData"]    						                    = shipsData;		
		json["OtherPurchData"]    						                = otherPurchasesData;
        
        json["intellegentRandom_MovesLeft"]                             = intelegentMovesLeft;
        json["intellegentRandom_TimeLeft"]                              = intelegentTimeLeft;
        json["intellegentRandom_NonLineObjectsOnField"]                 = intelegentNonLineObjectOnField;
        json["intellegentRandom_NonLineObjectiveLeft"]                  = intelegentObjectiveLeft;
    }
}
