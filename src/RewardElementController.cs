/*
 * Shows one reward entry, with an icon or power-up sprite, or a pet, mount or character preview,
 * plus its amount text. SetReward(key, table) compares the key against known names one by one.
 * Each branch sets which sprites are visible and which flags apply. The flags then route the
 * amount to the round counter, to textCount as a percentage or number, or leave the text the pet,
 * mount and character branches wrote. An element can be reused: the first call records the icon's
 * scale and position, and later calls restore them before a branch changes them.
 * RewardIsValidEntry is a separate prefix check on key names.
 */
using System;
using System.Collections;
using UnityEngine;


public class RewardElementController : MonoBehaviour {

	public tk2dSprite spriteIcon;
	public tk2dSprite spritePowerUp;

	public tk2dTextMesh textCount;

	public GameObject goRoundCounter;
	public tk2dTextMesh textCounterRound;

	public GameObject goPet;
	public tk2dSlicedSprite petBackground;
	public tk2dSprite petRarityStar;
	public tk2dSprite spritePet;

	/// <summary>
	/// Zero means nothing has been captured yet; SetReward tests the x component for this.
	/// </summary>
	private Vector3 origIconScale = Vector3.zero;
	private Vector3 origIconPos = Vector3.zero;

	void Start () {
		
	}

	/// <summary>
	/// Uses the first key of the Hashtable's key enumeration. Hashtable order is not insertion
	/// order, so with several keys the one shown is not fixed. An empty table throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public void SetReward(Hashtable htRewardList) {
		/*
		"FG":1000,
		"FGRARE":0,
		"FGVERYRARE":0,
		"FGEPIC":0,
		"pets":[{
			amount : 0;
			shortCode : 'PET01';
		}]
		"mount":'M001',
		"leveledMount":{
			level:15,
			shortCode : 'M001'
		},
		"character":'C001',
		"leveledCharacter":{
			level:15,
			shortCode : 'C001'
		}

		"goldBonus":12%
		"scoreBonus": 21%

		"randomPet":{
			"rarity":3
			"shortCode":"PET02";
		}
		*/


		SetReward( (string)new ArrayList(htRewardList.Keys)[0], htRewardList);
		
	}

	public void SetReward(string key, Hashtable htRewardList) {
		
		bool isPet = false;
		bool isMount = false;
		bool isChar = false;
		bool isRound = false;
		bool isPercent = false;

		// The first call captures the prefab's icon scale and position. Later calls restore them,
		// so a scale set by a previous key, such as 0.55 for gems, does not carry over.
		if(origIconScale.x <= 0f) {
			origIconScale = spriteIcon.scale;
			origIconPos = spriteIcon.transform.localPosition;
		}
		else {
			spriteIcon.scale = origIconScale;
			spriteIcon.transform.localPosition = origIconPos;
		}

		if(goPet != null) {
			goPet.SetActive(false);
		}

		// Keys match exactly and case-sensitively. An unmatched key changes no sprite but still
		// gets its amount written by the code after the chain.
		if(key.Equals("currency3")) {
			spriteIcon.gameObject.SetActive(true);
			spriteIcon.SetSprite("Herz");
			spritePowerUp.gameObject.SetActive(false);
		}
		else if(key.Equals("currency2")) {
			spriteIcon.gameObject.SetActive(true);
			spriteIcon.SetSprite("KristallSchaedel");
			spritePowerUp.gameObject.SetActive(false);
		}
		else if(key.Equals("currency1")) {
			spriteIcon.gameObject.SetActive(true);
			spriteIcon.SetSprite("Gold");
			spritePowerUp.gameObject.SetActive(false);
		}
		else if(key.Equals("goldBonus")) {
			spriteIcon.gameObject.SetActive(true);
			spriteIcon.SetSprite("Gold");
			spritePowerUp.gameObject.SetActive(false);
			isPercent = true;
		}
		else if(key.Equals("scoreBonus")) {
			spriteIcon.gameObject.SetActive(true);
			spriteIcon.SetSprite("points");
			spriteIcon.scale = new Vector3(1.2f, 1.2f, 1f);
			spritePowerUp.gameObject.SetActive(false);
			isPercent = true;
		}
		else if(key.Equals("FGRARE")) {
			spriteIcon.gameObject.SetActive(true);
			spriteIcon.scale = new Vector3(0.55f,0.55f, 1f);
			spriteIcon.transform.localPosition = new Vector3(0f, .55f, spriteIcon.transform.localPosition.z);
			spriteIcon.SetSprite("EdelsteinR");
			spritePowerUp.gameObject.SetActive(false);
		}
		else if(key.Equals("FGVERYRARE")) {
			spriteIcon.gameObject.SetActive(true);
			spriteIcon.scale = new Vector3(0.55f,0.55f, 1f);
			spriteIcon.transform.localPosition = new Vector3(0f, .55f, spriteIcon.transform.localPosition.z);
			spriteIcon.SetSprite("EdelsteinVR");
			spritePowerUp.gameObject.SetActive(false);
		}
		else if(key.Equals("FGEPIC")) {
			spriteIcon.gameObject.SetActive(true);
			spriteIcon.scale = new Vector3(0.55f,0.55f, 1f);
			spriteIcon.transform.localPosition = new Vector3(0f, .55f, spriteIcon.transform.localPosition.z);
			spriteIcon.SetSprite("EdelsteinE");
			spritePowerUp.gameObject.SetActive(false);
		}
		else if(key.Equals("experience")) {
			spriteIcon.SetSprite("XP");
			spriteIcon.scale = new Vector3(1f, 1f, 1f);
			spritePowerUp.gameObject.SetActive(false);
		}
		else if(key.Equals("PPU_FINALDASH")) {
			spritePowerUp.gameObject.SetActive(true);
			spritePowerUp.SetSprite("FinalDash");
			spriteIcon.gameObject.SetActive(false);
			isRound = true;
		}
		else if(key.Equals("PPU_STARTDASH")) {
			spritePowerUp.gameObject.SetActive(true);
			spritePowerUp.SetSprite("StartDash");
			spriteIcon.gameObject.SetActive(false);
			isRound = true;
		}
		else if(key.Equals("PPU_SHIELD")) {
			spritePowerUp.gameObject.SetActive(true);
			spritePowerUp.SetSprite("Schild");
			spriteIcon.gameObject.SetActive(false);
			isRound = true;
		}
		else if(key.Equals("PPU_RELAY")) {
			spritePowerUp.gameObject.SetActive(true);
			spritePowerUp.SetSprite("Relay");
			spriteIcon.gameObject.SetActive(false);
			isRound = true;
		}
		else if(key.Equals("pets")) {
			// Only the first entry of the "pets" list is shown.
			ArrayList alPets = (ArrayList)htRewardList["pets"];	
            var petShortCode = (string) ((Hashtable)alPets[0])[@"shortCode"];

            var petData = SWVStoreData.shared.GetPetData(petShortCode);
			var prvName = (string)petData["prvname"];

			// With the pet layout the count is always "x 1". Without it, the amount is read from
			// the first pet entry.
			if(goPet != null) {
				goPet.SetActive(true);
				spriteIcon.gameObject.SetActive(false);

				var rarity = SWHelper.SafeIntCast(petData["rarity"]);

				petBackground.SetSprite(SWGM.shared.GetPetBackgroundName(rarity));
				SWHelper.CreateRankingCentered(petRarityStar, rarity, false);
				
				if(ResourceHolder.isAvailable) {
					spritePet.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, prvName);
					spritePet.scale = Vector3.one;
				}
				else {
					spritePet.gameObject.SetActive(false);
				}

				textCount.text = "x 1";
			}
			else {
				spriteIcon.gameObject.SetActive(true);
				
				if(ResourceHolder.isAvailable) {
					spriteIcon.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, prvName);
				}
				else {
					spriteIcon.gameObject.SetActive(false);
				}
				spritePowerUp.gameObject.SetActive(false);
				textCount.text = "x " + SWHelper.SafeIntCast(((Hashtable)alPets[0])["amount"]);
			}

			isPet = true;
		}
		else if(key.Equals("randomPet")) {
            // The preview always comes from "PET02", tinted black at 0.9 alpha. Only the rarity
            // comes from the reward data.
            var petUnknownData = SWVStoreData.shared.GetPetData("PET02");
			var prvName = (string)petUnknownData["prvname"];

			if(goPet != null) {
				goPet.SetActive(true);
				spriteIcon.gameObject.SetActive(false);

				var petData = (Hashtable) htRewardList[@"randomPet"];
				var rarity = SWHelper.SafeIntCast(petData[@"rarity"]);

				petBackground.SetSprite(SWGM.shared.GetPetBackgroundName(rarity));
				SWHelper.CreateRankingCentered(petRarityStar, rarity, false);
				
				if(ResourceHolder.isAvailable) {
					spritePet.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, prvName);
					spritePet.color = new Color(0f,0f,0f, 0.9f);
				}
				else {
					spriteIcon.gameObject.SetActive(false);
				}

				textCount.text = "?";
				textCount.transform.localPosition = new Vector3(0f, 0.3442f, -.3f);
			}
			else {
				spriteIcon.gameObject.SetActive(true);
				
				if(ResourceHolder.isAvailable) {
					spriteIcon.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, prvName);
					spriteIcon.color = new Color(0f,0f,0f, 0.9f);
				}
				else {
					spriteIcon.gameObject.SetActive(false);
				}
				spritePowerUp.gameObject.SetActive(false);
				textCount.text = "? x 1";
			}

			isPet = true;
		}
		else if(key.Equals("mount")) {
			var previewName = SWUserData.shared.GetMountPreview(SWHelper.SafeStringCast(htRewardList[@"mount"]));

			spriteIcon.gameObject.SetActive(true);
			if(ResourceHolder.isAvailable) {
				// An unleveled mount uses preview stage "0".
				spriteIcon.SetSprite(ResourceHolder.sharedHolder.scdMountPreview, previewName + "0");
				spriteIcon.scale = new Vector3(0.5f, 0.5f, 1f);
			}
			else {
				spriteIcon.gameObject.SetActive(false);
			}
			spritePowerUp.gameObject.SetActive(false);
			textCount.text = "x " + 1;

			isMount = true;
		}
		else if(key.Equals("leveledMount")) {
			var htMountData = (Hashtable) htRewardList[@"leveledMount"];
			
			var previewName = SWUserData.shared.GetMountPreview(SWHelper.SafeStringCast(htMountData[@"shortCode"]));
			var level = SWHelper.SafeIntCast(htMountData[@"level"]);

			spriteIcon.gameObject.SetActive(true);
			if(ResourceHolder.isAvailable) {
				// The stage suffix is min(3, level / 5) with integer division: level 7 gives 1,
				// and levels 15 or 25 give 3.
				spriteIcon.SetSprite(ResourceHolder.sharedHolder.scdMountPreview, previewName + Mathf.Min(3, (Mathf.FloorToInt(level / 5))));
				spriteIcon.scale = new Vector3(0.5f, 0.5f, 1f);
			}
			else {
				spriteIcon.gameObject.SetActive(false);
			}
			spritePowerUp.gameObject.SetActive(false);
			textCount.text = SWHelper.GetLocalizedPlaceholderExchangedString(@"format_level_short", new Hashtable{{@"#level#", level}});

			isMount = true;
		}
		else if(key.Equals("character")) {
			var previewName = SWUserData.shared.GetCharacterPreview(SWHelper.SafeStringCast(htRewardList[@"character"]));

			spriteIcon.gameObject.SetActive(true);
			if(ResourceHolder.isAvailable) {
				spriteIcon.SetSprite(ResourceHolder.sharedHolder.scdCharacterPreview, previewName + "0");
				spriteIcon.scale = new Vector3(0.5f, 0.5f, 1f);
			}
			else {
				spriteIcon.gameObject.SetActive(false);
			}
			spritePowerUp.gameObject.SetActive(false);
			textCount.text = "x " + 1;

			isChar = true;
		}
		else if(key.Equals("leveledCharacter")) {
			var htCharacterData = (Hashtable) htRewardList[@"leveledCharacter"];
			
			var previewName = SWUserData.shared.GetCharacterPreview(SWHelper.SafeStringCast(htCharacterData[@"shortCode"]));
			var level = SWHelper.SafeIntCast(htCharacterData[@"level"]);

			spriteIcon.gameObject.SetActive(true);
			if(ResourceHolder.isAvailable) {
				spriteIcon.SetSprite(ResourceHolder.sharedHolder.scdCharacterPreview, previewName + Mathf.Min(3, (Mathf.FloorToInt(level / 5))));
				spriteIcon.scale = new Vector3(0.5f, 0.5f, 1f);
			}
			else {
				spriteIcon.gameObject.SetActive(false);
			}
			spritePowerUp.gameObject.SetActive(false);
			textCount.text = SWHelper.GetLocalizedPlaceholderExchangedString(@"format_level_short", new Hashtable{{@"#level#", level}});

			isChar = true;
		}
		else if(key.Equals("friendpoints")) {
			spriteIcon.gameObject.SetActive(true);
			spriteIcon.SetSprite("FriendPoints");
			spriteIcon.scale = new Vector3(0.4f, 0.4f, 1f);
			spritePowerUp.gameObject.SetActive(false);
			
		}
		
		
		// Pet, mount and character branches have already written textCount, so the amount is
		// written here only for the other keys.
		if( !isPet && !isMount && !isChar) {
			if(isRound) {
				if(goRoundCounter != null) {
					goRoundCounter.SetActive(true);
					textCounterRound.text = SWHelper.GetCurrencyFormat(SWHelper.SafeIntCast(htRewardList[key]));
					textCount.gameObject.SetActive(false);
				}
			}
			else {
				textCount.gameObject.SetActive(true);
				if(isPercent) {
					// Percent values are formatted as strings with a "+ " prefix, so 12 gives "+
					// 12" in format_percent.
					textCount.text = SWHelper.GetLocalizedPlaceholderExchangedString(@"format_percent", new Hashtable{{@"#value#", "+ " + SWHelper.SafeStringCast(htRewardList[key])}});
				}
				else {
					textCount.text = SWHelper.GetCurrencyFormat(SWHelper.SafeIntCast(htRewardList[key]));
				}
				
				if(goRoundCounter != null) {
					goRoundCounter.SetActive(false);
				}
			}
		}
		else {
			if(goRoundCounter != null) {
				goRoundCounter.SetActive(false);
			}
		}

		
	
	}

	/// <summary>
	/// This is a prefix test and is broader than SetReward's exact matches. "char" covers
	/// "character" and "leveled" covers both leveled kinds, but a key like "currency9" also passes
	/// while SetReward shows no sprite for it.
	/// </summary>
	public static bool RewardIsValidEntry(string keyName) {
		if(keyName.StartsWith("currency") || keyName.StartsWith("FG") || keyName.StartsWith("pets") || keyName.StartsWith("mount")
			|| keyName.StartsWith("char") || keyName.StartsWith("leveled") || keyName.StartsWith("PPU") || keyName.StartsWith("randomPet")
			|| keyName.StartsWith("friendpoints") || keyName.StartsWith("experience") || keyName.StartsWith("goldBonus") || keyName.StartsWith("scoreBonus")) {
			return true;
		}
		return false;
	}
}
