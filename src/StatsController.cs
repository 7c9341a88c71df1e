/*
 * Fills a stats panel with the player's total score and coin bonus percentages and up to five
 * advantage rows keyed giant, magnet, burst, bridge and bchance. SetValues runs in Awake and again
 * whenever SWGM raises its mount-view, character-view or stats-update event. OnEnable subscribes
 * to these events and OnDisable unsubscribes. A row is skipped when its value text is unassigned.
 * Otherwise it colours the value, passes formatting to SWVStoreData and sets a progress bar from
 * power-up levels, all read from the shared SWUserData instance.
 */
using UnityEngine;

public class StatsController : MonoBehaviour
{
	public tk2dTextMesh textCoins;
	public tk2dTextMesh textCoinsValue;
	public tk2dTextMesh textScore;
	public tk2dTextMesh textScoreValue;
	
	public tk2dTextMesh textStatsValue1;
	public tk2dTextMesh textStatsDesc1;
	public tk2dUIProgressBar progStats1;
	
	public tk2dTextMesh textStatsValue2;
	public tk2dTextMesh textStatsDesc2;
	public tk2dUIProgressBar progStats2;
	
	public tk2dTextMesh textStatsValue3;
	public tk2dTextMesh textStatsDesc3;
	public tk2dUIProgressBar progStats3;
	
	public tk2dTextMesh textStatsValue4;
	public tk2dTextMesh textStatsDesc4;
	public tk2dUIProgressBar progStats4;
	
	public tk2dTextMesh textStatsValue5;
	public tk2dTextMesh textStatsDesc5;
	public tk2dUIProgressBar progStats5;
	
	/// <summary>
	/// Fills the panel before the first frame, so it shows values even if no SWGM event has fired
	/// yet.
	/// </summary>
	void Awake()
	{
		SetValues();
	}
	
	void OnEnable()
	{
		// Subscribes only while enabled, so a disabled panel isn't refreshed by these events.
		SWGM.On_UpdateMountViews += UpdateStatsValues;
		SWGM.On_UpdateCharacterViews += UpdateStatsValues;
		SWGM.On_UpdateStatsValues += UpdateStatsValues;
	}
	
	void OnDisable()
	{
		SWGM.On_UpdateMountViews -= UpdateStatsValues;
		SWGM.On_UpdateCharacterViews -= UpdateStatsValues;
		SWGM.On_UpdateStatsValues -= UpdateStatsValues;
	}
	
	/// <summary>
	/// Shared handler for all three SWGM events; it logs and then rebuilds every field.
	/// </summary>
	private void UpdateStatsValues()
	{
		SWDebug.Log("Update Stats Values");
		
		SetValues();
	}
	
	public void SetValues()
	{
		// score
		textScore.text = Lang.GetText(SWGM.constants.LocDefault,"Score", "Score");
		int scoreBonus = SWUserData.shared.GetTotalScoreBonus();
		// Produces text such as "+ 15%" for a bonus of 15.
		textScoreValue.text = "+ "+scoreBonus+"%";
		
		// coins
		textCoins.text = Lang.GetText(SWGM.constants.LocDefault,"Coins", "Coins");
		int coinsBonus = SWUserData.shared.GetTotalGoldBonus();
		textCoinsValue.text = "+ "+coinsBonus+"%";
		
		// Only the value text is checked, so a row whose value is assigned also needs its
		// description text and progress bar assigned.
		if(textStatsValue1 != null)
		{
			float mountBonus = SWUserData.shared.curCharacterGiantBonus + SWUserData.shared.curMountGiantBonus;
			float totalBonus = SWUserData.shared.GetTotalAdvantageGiant();
			// Shows green when the total differs from the current character bonus plus the mount
			// bonus. For example, 0.2 + 0.1 against a total of 0.5 shows green.
			textStatsValue1.color = mountBonus != totalBonus ? Color.green : Color.white;
			SWVStoreData.shared.SetAdvantageDescription(textStatsDesc1, textStatsValue1, "giant", totalBonus, false);
			
			// The true calls feed powerupsMax and the false calls feed powerups, each summed over
			// character and mount.
			int powerupsMax = SWUserData.shared.GetPowerUpLevelForCharacter("giant", true)+SWUserData.shared.GetPowerUpLevelForMount("giant", true);
			int powerups = SWUserData.shared.GetPowerUpLevelForCharacter("giant", false)+SWUserData.shared.GetPowerUpLevelForMount("giant", false);
			// Float division gives the fill fraction, so 3 of 8 levels gives 0.375. A maximum of
			// zero yields NaN or infinity rather than an exception.
			progStats1.Value = (float) powerups/ (float) powerupsMax;
		}
		
		// MAGNET
		if(textStatsValue2 != null)
		{
			// Same steps as the giant row, using the magnet bonuses and the "magnet" key.
			float mountBonus = SWUserData.shared.curCharacterMagnetBonus + SWUserData.shared.curMountMagnetBonus;
			float totalBonus = SWUserData.shared.GetTotalAdvantageMagnet();
			textStatsValue2.color = mountBonus != totalBonus ? Color.green : Color.white;
			SWVStoreData.shared.SetAdvantageDescription(textStatsDesc2, textStatsValue2, "magnet", totalBonus, false);
			
			int powerupsMax = SWUserData.shared.GetPowerUpLevelForCharacter("magnet", true)+SWUserData.shared.GetPowerUpLevelForMount("magnet", true);
			int powerups = SWUserData.shared.GetPowerUpLevelForCharacter("magnet", false)+SWUserData.shared.GetPowerUpLevelForMount("magnet", false);
			progStats2.Value = (float)	powerups/ (float) powerupsMax;
		}
		
		if(textStatsValue3 != null)
		{		
			// Same steps again, for the speedburst bonuses under the "burst" key.
			float mountBonus = SWUserData.shared.curCharacterSpeedburstBonus + SWUserData.shared.curMountSpeedburstBonus;
			float totalBonus = SWUserData.shared.GetTotalAdvantageSpeedburst();
			textStatsValue3.color = mountBonus != totalBonus ? Color.green : Color.white;
			SWVStoreData.shared.SetAdvantageDescription(textStatsDesc3, textStatsValue3, "burst", totalBonus, false);
			
			int powerupsMax = SWUserData.shared.GetPowerUpLevelForCharacter("burst", true)+SWUserData.shared.GetPowerUpLevelForMount("burst", true);
			int powerups = SWUserData.shared.GetPowerUpLevelForCharacter("burst", false)+SWUserData.shared.GetPowerUpLevelForMount("burst", false);
			progStats3.Value = (float) powerups/ (float) powerupsMax;
		}
		
		// BRIDGE
		if(textStatsValue4 != null)
		{
			
			float mountBonus = SWUserData.shared.curCharacterBridgeBonus + SWUserData.shared.curMountBridgeBonus;
			float totalBonus = SWUserData.shared.GetTotalAdvantageBridge();
			
			// The operands are written in the opposite order to the earlier rows, but an
			// inequality test gives the same result either way.
			textStatsValue4.color = totalBonus != mountBonus ? Color.green : Color.white;
			SWVStoreData.shared.SetAdvantageDescription(textStatsDesc4, textStatsValue4, "bridge", totalBonus, false);
			
			int powerupsMax = SWUserData.shared.GetPowerUpLevelForCharacter("bridge", true)+SWUserData.shared.GetPowerUpLevelForMount("bridge", true);
			int powerups = SWUserData.shared.GetPowerUpLevelForCharacter("bridge", false)+SWUserData.shared.GetPowerUpLevelForMount("bridge", false);
			progStats4.Value = (float) powerups/ (float) powerupsMax;
		}
		
		if(textStatsValue5 != null)
		{		
			float mountBonus = SWUserData.shared.curCharacterBabyChanceBonus + SWUserData.shared.curMountBabyChanceBonus;
			// The total comes from GetTotalCrownChance, while the description and power-up lookups
			// use the "bchance" key.
			float totalBonus = SWUserData.shared.GetTotalCrownChance();
			textStatsValue5.color = totalBonus != mountBonus ? Color.green : Color.white;
			SWVStoreData.shared.SetAdvantageDescription(textStatsDesc5, textStatsValue5, "bchance", totalBonus, false);
			
			int powerupsMax = SWUserData.shared.GetPowerUpLevelForCharacter("bchance", true)+SWUserData.shared.GetPowerUpLevelForMount("bchance", true);
			int powerups = SWUserData.shared.GetPowerUpLevelForCharacter("bchance", false)+SWUserData.shared.GetPowerUpLevelForMount("bchance", false);
			// As in the other rows, the bar fraction is current levels over maximum levels for the
			// "bchance" key.
			progStats5.Value = (float) powerups/ (float) powerupsMax;
		}
	}
}
