/*
 * Builds the end-of-run result table and its text form, raises the event that clears hostile
 * objects, and records per-run statistics. GetScoreData collects the score with its
 * validator-derived check, distance, time, pet points, and the advantage score and coin sums for
 * the character, mount and pets. After a relay it also makes the relay character current and adds
 * the same values under R-prefixed keys. CreateDataString joins such a table into key:value;
 * pairs. The statistics counters live in InGameStatistics and are merged into the score table.
 */
using UnityEngine;
using System.Collections;


public partial class playerController
{
	
	#region Serialization 
	
	public Hashtable GetScoreData()
	{
		Hashtable ht = new Hashtable();
		// Int64.MaxValue minus the validator equals the total points added since reset; it is sent
		// next to the plain score.
		long backVal = System.Int64.MaxValue - validatorPoints;

		ht.Add("cs", valCurrentPoints);
		ht.Add("rs", backVal);
		ht.Add("cgc", valCoinGroupsCollected);	
		ht.Add("cgb", valCoinGroupBonusTotal);
		ht.Add("kls", valKills);
		ht.Add("crwns", valCrownsCollected);
		ht.Add("ptsRPet", SWGM.shared.pc.runningPet!=null ? SWGM.shared.pc.runningPet.totalBabyPoints : 0);
		ht.Add("ptsFPet", SWGM.shared.pc.flyingPet!=null ? SWGM.shared.pc.flyingPet.totalBabyPoints : 0);
		
		long dist = getMeters();
		ht.Add("dist", dist);
		ht.Add("time", timeRun);
		
		ht.Add("lvlid", SWGM.shared.lg.currentLevel);
		
		ht.Add("tpfm",totalPointsInFlightMode);
		
		ht.Add("eipts", valEventItems);
		ht.Add("eivpts",System.Int64.MaxValue - validatorEventItems);
		
		// Track Values to ChartBoost
		string keyGameValues = "Game:"+SWGM.shared.lg.currentLevel+":";
		SWTracking.trackEvent(keyGameValues+"Time", timeRun);
		SWTracking.trackEvent(keyGameValues+"Distance", dist);
		
		// The start character is made current again so the advantage values below belong to it;
		// the relay block switches to the relay character afterward.
		if(startCharacter != null)
			SWUserData.shared.SetCurrentCharacterShortCode(startCharacter);
		
		// Mount score advantage plus the user's mount score bonus.
		float Score_Mounting = 0;
		
		if(SWUserData.shared.GetCurrentMountShortCode()!=null)
			Score_Mounting += SWVStoreData.shared.GetMountAdvantageScore(SWUserData.shared.GetCurrentMountShortCode());
		
		Score_Mounting += SWUserData.shared.curMountScoreBonus;
		
		ht.Add("ascMount", Score_Mounting);
		
		float Score_FPet = 0;
		
		if(SWUserData.shared.GetCurrentFlyingPetShortCode()!=null)
			Score_FPet += SWVStoreData.shared.GetPetAdvantageScore(SWUserData.shared.GetCurrentFlyingPetShortCode());
		
		ht.Add("ascFPet", Score_FPet);
		
		float Score_RPet = 0;
		
		if(SWUserData.shared.GetCurrentRunningPetShortCode()!=null)
			Score_RPet += SWVStoreData.shared.GetPetAdvantageScore(SWUserData.shared.GetCurrentRunningPetShortCode());
		
		ht.Add("ascRPet", Score_RPet);
		ht.Add("ascUser", SWUserData.shared.curUserScoreBonus);
		
		// Total advantage score: pets, character, character bonus, mount and user bonus. It is
		// also stored as the temporary value asc.
		float Score_Total = 0;
		
		Score_Total += Score_FPet;
		
		Score_Total += Score_RPet;
		
		Score_Total += SWVStoreData.shared.GetCharacterAdvantageScore(SWUserData.shared.GetCurrentCharacterShortCode());

		Score_Total += SWUserData.shared.curCharacterScoreBonus;
		
		Score_Total += Score_Mounting;
		
		Score_Total += SWUserData.shared.curUserScoreBonus;
		ht.Add("asc", Score_Total);
		
		SWGM.shared.SetTemporaryValue("asc", Score_Total);
		
		// ACCUMULATED TEMP COINS
		
		float AddedCoins = 0;
		
		// Advantage coins are summed the same way as the scores.
		if(SWUserData.shared.GetCurrentFlyingPetShortCode()!=null)
			AddedCoins += SWVStoreData.shared.GetPetAdvantageCoins(SWUserData.shared.GetCurrentFlyingPetShortCode());
		
		if(SWUserData.shared.GetCurrentRunningPetShortCode()!=null)
			AddedCoins += SWVStoreData.shared.GetPetAdvantageCoins(SWUserData.shared.GetCurrentRunningPetShortCode());
		
		if(SWUserData.shared.GetCurrentMountShortCode()!=null)
			AddedCoins += SWVStoreData.shared.GetMountAdvantageCoins(SWUserData.shared.GetCurrentMountShortCode());
		
		AddedCoins += SWVStoreData.shared.GetCharacterAdvantageCoins(SWUserData.shared.GetCurrentCharacterShortCode());
		
		AddedCoins += SWUserData.shared.curCharacterCoinsBonus;
		AddedCoins += SWUserData.shared.curMountCoinsBonus;
		
		AddedCoins += SWUserData.shared.curUserCoinsBonus;
		
		ht.Add("acns", AddedCoins);
		
		// relay stats
		if(relayCharacter != null)
		{
			// The relay values use the relay character as current, and it stays current after the
			// method returns.
			SWUserData.shared.SetCurrentCharacterShortCode(relayCharacter);
			long distRelay = getRelayMeters();
			ht.Add("relDist", distRelay);
			
			backVal = System.Int64.MaxValue - RelayValidatorPoints;
		
			ht.Add("Rcs", RelayValCurrentPoints);
			ht.Add("Rrs", backVal);
			
			Score_Total = 0;
			Score_Total += Score_FPet;
			Score_Total += Score_RPet;
			Score_Total += SWVStoreData.shared.GetCharacterAdvantageScore(SWUserData.shared.GetCurrentCharacterShortCode());
			Score_Total += SWUserData.shared.curCharacterScoreBonus;
			Score_Total += Score_Mounting;
			Score_Total += SWUserData.shared.curUserScoreBonus;
			ht.Add("Rasc", Score_Total);
			
			AddedCoins = 0;
						
			if(SWUserData.shared.GetCurrentFlyingPetShortCode()!=null)
				AddedCoins += SWVStoreData.shared.GetPetAdvantageCoins(SWUserData.shared.GetCurrentFlyingPetShortCode());
			
			if(SWUserData.shared.GetCurrentRunningPetShortCode()!=null)
				AddedCoins += SWVStoreData.shared.GetPetAdvantageCoins(SWUserData.shared.GetCurrentRunningPetShortCode());
			
			if(SWUserData.shared.GetCurrentMountShortCode()!=null)
				AddedCoins += SWVStoreData.shared.GetMountAdvantageCoins(SWUserData.shared.GetCurrentMountShortCode());
			
			AddedCoins += SWVStoreData.shared.GetCharacterAdvantageCoins(SWUserData.shared.GetCurrentCharacterShortCode());
			
			AddedCoins += SWUserData.shared.curCharacterCoinsBonus;
			AddedCoins += SWUserData.shared.curMountCoinsBonus;
			
			AddedCoins += SWUserData.shared.curUserCoinsBonus;
			
			ht.Add("Racns", AddedCoins);
		}
		
		
		// The statistics keys are merged in before the item points and the offer flag are added.
		SWHelper.MergeHashtables(ht, GetStatisticsData());
		
		ht.Add("ptsI", valItemPoints);
		
		// This key exists only when the double-damage offer was accepted.
		if(hasAcceptedDoubleDamageOffer)
			ht.Add("ppCurrency3", 1);
		
		return ht;
	}
	
	/// <summary>
	/// Writes key:value; for each entry, in the table's enumeration order. long, int and float
	/// values are printed directly, and any other value is cast to string. For example, cs 1200 and
	/// dist 340 give cs:1200;dist:340; in some order.
	/// </summary>
	public string CreateDataString(Hashtable ht)
	{
		string data = string.Empty;
		
		foreach(string key in ht.Keys){
			
			if(ht[key].GetType() == typeof(long))
				data += key + ":" + (long)ht[key]+";";
			else if(ht[key].GetType() == typeof(int))
				data += key + ":" + (int)ht[key]+";";
			else if(ht[key].GetType() == typeof(float))
				data += key + ":" + (float)ht[key]+";";
			else
				data += key + ":" + (string)ht[key]+";";
		}
		
		return data;
	}
	
	#endregion
	
	
	/// <summary>
	/// Static event; every subscriber runs once per raise, and the null check skips raising when
	/// nobody subscribed.
	/// </summary>
	public delegate void DestroyAllHostileObjectsOnScreen();
	public static event DestroyAllHostileObjectsOnScreen On_DestroyAllHostileObjectsOnScreen;
	
	public void RaiseEvent_DestroyAllHostileObjectsOnScreen()
	{
		if(On_DestroyAllHostileObjectsOnScreen != null)
			On_DestroyAllHostileObjectsOnScreen();
	}
	
	
	
	// STATISTICS
	public void RecordStatistics_EnemyKilled(EnemyPlaceholderType eType)
	{
		// Enemy types other than these four are not counted.
		if(eType == EnemyPlaceholderType.Garlian)
			ingameStatistics.killedSmallGarlian++;
		else if(eType == EnemyPlaceholderType.BigGarlian)
			ingameStatistics.killedBigGarlian++;
		else if(eType == EnemyPlaceholderType.GhostCloud)
			ingameStatistics.killedCloud++;
		else if(eType == EnemyPlaceholderType.Rocket)
			ingameStatistics.killedSkunk++;
	}
	
	public void RecordStatistics_JumpedOnEnemy(EnemyPlaceholderType eType)
	{
		if(eType == EnemyPlaceholderType.Garlian)
			ingameStatistics.jumpedOnSmallGarlian++;
		else if(eType == EnemyPlaceholderType.BigGarlian)
			ingameStatistics.jumpedOnBigGarlian++;
	}
	public void RecordStatistics_SkunkEvaded()
	{
		ingameStatistics.evadedSkunk++;
	}
	
	public void RecordStatistics_FlightLevelTitleEarned(string title)
	{
		ingameStatistics.listFlightLevelTitles.Add(title);
	}
	
	public void RecordStatistics_CoinCollected(int amount)
	{
		ingameStatistics.coinsCollected += amount;
	}
	
	public void RecordStatistics_KilledBoss(int amount)
	{
		ingameStatistics.killedBoss += amount;
	}
	
	/// <summary>
	/// Flat igs_ keys. Titles are joined with commas, the trailing comma is removed, and the key is
	/// left out when no title was earned; titles A and B give A,B.
	/// </summary>
	private Hashtable GetStatisticsData()
	{
		Hashtable ht = new Hashtable();
		
		ht.Add("igs_killedSmallGarlian", ingameStatistics.killedSmallGarlian);
		ht.Add("igs_killedBigGarlian", ingameStatistics.killedBigGarlian);
		ht.Add("igs_killedCloud", ingameStatistics.killedCloud);
		ht.Add("igs_killedBoss", ingameStatistics.killedBoss);
		ht.Add("igs_killedSkunk", ingameStatistics.killedSkunk);
		ht.Add("igs_evadedSkunk", ingameStatistics.evadedSkunk);
		ht.Add("igs_coinsCollected", ingameStatistics.coinsCollected);
		ht.Add("igs_jumpedOnSmallGarlian", ingameStatistics.jumpedOnSmallGarlian);
		ht.Add("igs_jumpedOnBigGarlian", ingameStatistics.jumpedOnBigGarlian);
		ht.Add("igs_flyLevelReached", ingameStatistics.flyLevelReached);
		
		if(ingameStatistics.listFlightLevelTitles.Count > 0)
		{
			string strFlightLevelTitles = null;
			foreach(string title in ingameStatistics.listFlightLevelTitles)
				strFlightLevelTitles += title + ",";
			
			strFlightLevelTitles = strFlightLevelTitles.Substring(0, (strFlightLevelTitles.Length-1));
			
			ht.Add("igs_flyLevelTitles", strFlightLevelTitles);
		}
		
		return ht;
	}
}
