/*
 * Keeps the game's store catalog, shop packs and game configuration in one shared object, filled
 * from JSON-decoded Hashtables. SetVStoreData reads the "virtualGoods" list and files each item by
 * its shortCode prefix into a per-category table, merging in any matching shop entries from
 * "scriptData". SetVStoreAdditionalData then merges extra per-item fields and prunes those tables,
 * and ProcessGameData fills a separate game-data table. The item tables start null, so
 * SetVStoreData has to run before the merge step and before any per-item getter. Getters hand out
 * the live tables and lists rather than copies, so callers that change them change the shared
 * state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
	
/// <summary>
/// Used through the static shared property; the private constructor means no other class can create
/// a second store.
/// </summary>
public class SWVStoreData
{
    /// <summary>
    /// The singelton '_ SWVStoreData' (static)
    /// </summary>
    private static SWVStoreData _SWVStoreData = null; 

	//PetsData only contain pets which can be buyed
	private  Hashtable htPetsData;
	/// <summary>
	/// Mounts keyed by shortCode; filled by the "MOUNT" prefix in SetVStoreData and extended or
	/// pruned by SetVStoreAdditionalData.
	/// </summary>
	private  Hashtable htMountsData;
	/// <summary>
	/// Characters keyed by shortCode, from goods whose shortCode starts with "CHAR".
	/// </summary>
	private  Hashtable htCharactersData;
	/// <summary>
	/// Buffs keyed by shortCode, from goods whose shortCode starts with "BUFF".
	/// </summary>
	private  Hashtable htBuffData;
	/// <summary>
	/// Goods whose shortCode starts with "PPU"; SetAdditionalPPUData only enriches entries already
	/// in here.
	/// </summary>
	private  Hashtable htPPUData;    	
	/// <summary>
	/// Replaced as a whole by SetPPUStoreList; it stays null until then, so GetPPUStoreList must
	/// not be called first.
	/// </summary>
	private  Hashtable htPPUStoreList;    	

	/// <summary>
	/// Gold, hearts and skull packs keyed by shortCode, each entry already merged with its matching
	/// script-data shop record.
	/// </summary>
	private  Hashtable htShopGold;
	private  Hashtable htShopHearts;
	/// <summary>
	/// The three lists below are taken by reference from server script data, and they stay null
	/// until their setter finds the expected key.
	/// </summary>
	private ArrayList listFreeGoldOffer;
	private ArrayList listSpecialPacks;
	private ArrayList listExtrasAdditionalPacks;
	private  Hashtable htShopSkulls;
    /// <summary>
    /// Filled by ProcessGameData, or partly by InitTestData; the game-data getters return null
    /// while it is unset.
    /// </summary>
    private  Hashtable htGameData;
    /// <summary>
    /// Tokens keyed by shortCode; the summon getters look up the two summon token codes here.
    /// </summary>
    private  Hashtable htTokenData;
	/// <summary>
	/// Holds every virtual good, whatever its prefix. It shares the same Hashtable objects as the
	/// category tables, so a merge into a category entry also shows up here.
	/// </summary>
	private  Hashtable htVirtualItems;
	/// <summary>
	/// Only read and written through the CalendarData property below; no other member of this class
	/// touches it.
	/// </summary>
	private  Hashtable htCalendarData;
	public Hashtable CalendarData {
		get { return htCalendarData; } 
		set { htCalendarData = value; } 
	}
	
	/// <summary>
	/// Orders Hashtable entries by their integer "amount" in ascending order. Example: amounts 500
	/// and 100 compare as 1, so the 100 entry sorts first.
	/// </summary>
	class AmountCompare : IComparer
	{
		public int Compare(System.Object x, System.Object y)
		{
			
			Hashtable lX = (Hashtable)x;
			Hashtable lY = (Hashtable)y;
			if(lX.ContainsKey("amount") && lY.ContainsKey("amount"))
			{
				int a = SWHelper.SafeIntCast(lX["amount"]);
				int b = SWHelper.SafeIntCast(lY["amount"]);
				// Uses explicit comparisons rather than a - b, so large values cannot overflow
				// into the wrong sign.
				return a > b ? 1 : a == b ? 0 : -1;
			}
			else
			{
				// If either entry lacks the key, the pair counts as equal and only a log line
				// shows it, so such entries end up in an arbitrary position.
				Debug.Log("Key \"amount\" not found in Hashtable");
				return 0;
			}
		}
	}
	/// <summary>
	/// Same scheme as AmountCompare but on the "index" key; used for the special packs and extras
	/// lists.
	/// </summary>
	class IndexCompare : IComparer
	{
		public int Compare(System.Object x, System.Object y)
		{
			
			Hashtable lX = (Hashtable)x;
			Hashtable lY = (Hashtable)y;
			if(lX.ContainsKey("index") && lY.ContainsKey("index"))
			{
				int a = SWHelper.SafeIntCast(lX["index"]);
				int b = SWHelper.SafeIntCast(lY["index"]);
				return a > b ? 1 : a == b ? 0 : -1;
			}
			else
			{
				Debug.Log("Key \"index\" not found in Hashtable");
				return 0;
			}
		}
	}
    /// <summary>
    /// Gets shared Instance of the Store
    /// </summary>
    public static SWVStoreData shared
    {
        // The instance is created on first access; the result of new is dropped because the
        // constructor stores itself in the static field.
        get
        {
            if (_SWVStoreData == null)
            {
                new SWVStoreData();
            }

            return _SWVStoreData;
        }
    }	
    /// <summary>
    /// Only the first instance registers itself. Since the constructor is private and only the
    /// getter calls it, there is one instance in practice.
    /// </summary>
    private SWVStoreData()
    { 
        if (_SWVStoreData == null)
        {
            _SWVStoreData  = this;
        }
    }	

	/// <summary>
	/// Loads offline catalog data from JSON files under Assets/_TestData, relative to the process
	/// working directory. A missing file is only logged and its step is skipped.
	/// </summary>
	public void InitTestData()
	{
		
		string lTestDataVirtualGoods = "Assets" + Path.DirectorySeparatorChar + "_TestData" + Path.DirectorySeparatorChar + "testDataVirtualGoods.txt";
		if(File.Exists(lTestDataVirtualGoods))
		{
			string lData = File.ReadAllText(lTestDataVirtualGoods);
			Hashtable lHtVStore = (Hashtable) SWMiniJSON.jsonDecode(lData);
			// Runs before the additional-data file below, because SetVStoreAdditionalData merges
			// into and prunes the tables that SetVStoreData creates.
			SetVStoreData(lHtVStore);
		}
		else
		{
			SWDebug.Log("File not found:" + lTestDataVirtualGoods);
		}	
		
		string lTestDataVStore = "Assets" + Path.DirectorySeparatorChar + "_TestData" + Path.DirectorySeparatorChar + "vstoreData.txt";
		if(File.Exists(lTestDataVStore))
		{
			string lData = File.ReadAllText(lTestDataVStore);
			Hashtable lHtVStore = (Hashtable) SWMiniJSON.jsonDecode(lData);
			SetVStoreAdditionalData(lHtVStore);
		}
		else
		{
			SWDebug.Log("File not found:" + lTestDataVStore);
		}	
		
		// Replaces any game data from ProcessGameData with a fresh table that has only the two
		// level-up entries, so the cost, reward and advantage getters return null or -1 after
		// this.
		htGameData = new Hashtable();

		string lTestDataLevelUpChars = "Assets" + Path.DirectorySeparatorChar + "_TestData" + Path.DirectorySeparatorChar + "GameData_levelupCharacters.txt";
		if(File.Exists(lTestDataLevelUpChars))
		{
			string lData = File.ReadAllText(lTestDataLevelUpChars);
			// Add cannot hit a duplicate here because the table was just created above.
			htGameData.Add("levelupChars", (Hashtable) SWMiniJSON.jsonDecode(lData));
        }
		else
		{
			SWDebug.Log("File not found:" + lTestDataLevelUpChars);
        }	

		string lTestDataLevelUpMounts = "Assets" + Path.DirectorySeparatorChar + "_TestData" + Path.DirectorySeparatorChar + "GameData_levelupMounts.txt";
		if(File.Exists(lTestDataLevelUpMounts))
		{
			string lData = File.ReadAllText(lTestDataLevelUpMounts);
			htGameData.Add("levelupMounts", (Hashtable) SWMiniJSON.jsonDecode(lData));
        }
		else
		{
			SWDebug.Log("File not found:" + lTestDataLevelUpMounts);
        }	

	}

	/// <summary>
	/// Rebuilds every category table from a store response. Existing tables are cleared rather than
	/// replaced, so references that callers already hold from the list getters see the new
	/// contents.
	/// </summary>
	public void SetVStoreData(Hashtable htVStore)
	{
		if(htPetsData == null)
		{
			htPetsData = new Hashtable();
		}
		else
		{
			htPetsData.Clear();
		}
		if(htMountsData == null)
		{
			htMountsData = new Hashtable();
		}
		else
		{
			htMountsData.Clear();
		}
		if(htCharactersData == null)
		{
			htCharactersData = new Hashtable();
		}
		else
		{
			htCharactersData.Clear();
		}
		if(htPPUData == null)
		{
			htPPUData = new Hashtable();
		}
		else
		{
			htPPUData.Clear();
		}
		if(htTokenData == null)
		{
			htTokenData = new Hashtable();
		}
		else
		{
			htTokenData.Clear();
		}
		if(htShopGold == null)
		{
			htShopGold = new Hashtable();
		}
		else
		{
			htShopGold.Clear();
		}
		if(htShopHearts == null)
		{
			htShopHearts = new Hashtable();
		}
		else
		{
			htShopHearts.Clear();
		}
		if(htShopSkulls == null)
		{
			htShopSkulls= new Hashtable();
		}
		else
		{
			htShopSkulls.Clear();
		}
		
		if(htVirtualItems == null)
		{
			htVirtualItems = new Hashtable();
		}
		else
		{
			htVirtualItems.Clear();
		}
		if(htBuffData == null)
		{
			htBuffData = new Hashtable();
		}
		else
		{
			htBuffData.Clear();
		}
		// "scriptData" is optional and only used for shop packs; "virtualGoods" is required, since
		// iterating a null list would throw.
		Hashtable lHtScriptData = (Hashtable)htVStore["scriptData"];
		ArrayList lListVGoods = (ArrayList)htVStore["virtualGoods"];
		
		foreach(Hashtable lHtData in lListVGoods)
		{
			string lShortCode =(string)lHtData["shortCode"];	
			
			// Missing currency costs default to 0 as double, so later readers such as
			// GetSummonPetCost can read all three keys without checking. This writes into the
			// caller's Hashtable.
			if(!lHtData.Contains("currency1Cost"))
			{
				lHtData.Add("currency1Cost", 0d);
			}
			if(!lHtData.Contains("currency2Cost"))
			{
				lHtData.Add("currency2Cost", 0d);
			}
			if(!lHtData.Contains("currency3Cost"))
			{
				lHtData.Add("currency3Cost", 0d);
			}
			// The first matching prefix wins, so "PACK_GOLD_1" goes only to the gold shop. A
			// shortCode matching no prefix is still stored, but only in htVirtualItems.
			if(lShortCode.StartsWith("PET"))
			{		
				// Hashtable.Add throws ArgumentException on a duplicate key, so a shortCode listed
				// twice stops the load at that point.
				htPetsData.Add(lShortCode, lHtData);	
			}
			else if(lShortCode.StartsWith("MOUNT"))
			{		
				htMountsData.Add(lShortCode, lHtData);	
			}
			else if(lShortCode.StartsWith("CHAR"))
			{		
				htCharactersData.Add(lShortCode, lHtData);	
			}
			else if(lShortCode.StartsWith("TOKEN"))
			{		
				htTokenData.Add(lShortCode, lHtData);	
			}
			else if(lShortCode.StartsWith("PPU"))
			{		
				htPPUData.Add(lShortCode, lHtData);	
			} 
			else if(lShortCode.StartsWith("BUFF"))
			{		
				htBuffData.Add(lShortCode, lHtData);	
			}
			else if(lShortCode.StartsWith("PACK_GOLD"))
			{	
				htShopGold.Add(lShortCode, lHtData);	

                if(lHtScriptData != null)
                {
                    // Each gdShopGold record whose shortCode equals this item is merged into the
                    // item, in list order; records without a shortCode are skipped.
                    ArrayList lShopDataList = ( ArrayList) lHtScriptData["gdShopGold"];
                    if(lShopDataList != null)
                    {
                        foreach(Hashtable ht in lShopDataList)
                        {
                            if(ht.ContainsKey("shortCode")  && ((string) ht["shortCode"]).Equals(lShortCode))
                            {
                                SWHelper.MergeHashtables(lHtData, ht);
                            }
                        }
                    }
                }
            }
            else if(lShortCode.StartsWith("PACK_HEARTS"))
            {       
                // Hearts packs get the same treatment, matched against the gdShopHearts list.
                htShopHearts.Add(lShortCode, lHtData);   
                
                if(lHtScriptData != null)
                {
                    ArrayList lShopDataList = ( ArrayList) lHtScriptData["gdShopHearts"];
                    if(lShopDataList != null)
                    {
                        foreach(Hashtable ht in lShopDataList)
                        {
                            if(ht.ContainsKey("shortCode")  && ((string) ht["shortCode"]).Equals(lShortCode))
                            {
                                SWHelper.MergeHashtables(lHtData, ht);
                            }
                        }
                    }
                }
			}
			else if(lShortCode.StartsWith("PACK_SKULLS"))
			{	
				// Skull packs are matched against gdShopSkulls; their merged fields include the
				// product ids that GetInAppData and GetSkullsShopList read.
				htShopSkulls.Add(lShortCode, lHtData);	

                if(lHtScriptData != null)
                {
                    ArrayList lShopDataList = ( ArrayList) lHtScriptData["gdShopSkulls"];
                    if(lShopDataList != null)
                    {
                        foreach(Hashtable ht in lShopDataList)
                        {
                            if(ht.ContainsKey("shortCode")  && ((string) ht["shortCode"]).Equals(lShortCode))
                            {
                                SWHelper.MergeHashtables(lHtData, ht);
                            }
                        }
                    }
                }

			}   
			// Reached for every good, after any shop merge, so htVirtualItems holds the fully
			// merged object.
			htVirtualItems.Add(lShortCode, lHtData);	
		}
	}

	/// <summary>
	/// The stored list is replaced only when "scriptData.gdShopFreeGold" is present; otherwise the
	/// previous list, possibly null, is kept.
	/// </summary>
	public void SetFreeOfferData(Hashtable data)
	{
		if(data != null && data.ContainsKey("scriptData"))
		{
			Hashtable lScriptData = (Hashtable) data["scriptData"];
			if(lScriptData != null && lScriptData.ContainsKey("gdShopFreeGold"))
			{
				listFreeGoldOffer = (ArrayList) lScriptData["gdShopFreeGold"];	
			}
		}
	
	
	}
	
	/// <summary>
	/// Same pattern for "gdShopSpecialPacks". Note that GetSpecialPackShopList may later overwrite
	/// this list with a filtered copy.
	/// </summary>
	public void SetSpecialPacks(Hashtable data)
	{
		if(data != null && data.ContainsKey("scriptData"))
		{
			Hashtable lScriptData = (Hashtable) data["scriptData"];
			if(lScriptData != null && lScriptData.ContainsKey("gdShopSpecialPacks"))
			{
				listSpecialPacks = (ArrayList) lScriptData["gdShopSpecialPacks"];	
			}
		}
	
	
	}

    /// <summary>
    /// Returns true, and raises the remaining-rewarded-videos event, only when the extras list was
    /// found and stored; any other input leaves the old list and returns false.
    /// </summary>
    public bool SetExtrasAdditionalPacks(Hashtable data)
    {
        if (data != null && data.ContainsKey("scriptData"))
        {
            Hashtable lScriptData = (Hashtable)data["scriptData"];
            if (lScriptData != null && lScriptData.ContainsKey("gdExtrasAdditionalList"))
            {
                listExtrasAdditionalPacks = (ArrayList)lScriptData["gdExtrasAdditionalList"];
                SWGM.shared.RaiseEvent_UpdateRemainingRewardedVideos();
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Merges per-item extras (advantages, rarity and so on) into the tables from SetVStoreData.
	/// Keys starting with "@" are skipped. Items unknown to the store are added as-is. Afterwards
	/// every table whose section is present is pruned to that section's keys, so an item must
	/// appear in both sources to survive.
	/// </summary>
	public void SetVStoreAdditionalData(Hashtable htAdditionalData)
	{
		// The "pets" section is required, because its Keys are read without a null check; mounts,
		// chars and buffs may be absent.
		Hashtable lPetData = (Hashtable) htAdditionalData["pets"];
		foreach(string key in lPetData.Keys)
		{
			if(!key.StartsWith("@"))
			{
				// Hashtable's indexer yields null for an unknown key, which sends the item to the
				// create branch instead of throwing.
				Hashtable htData = (Hashtable) htPetsData[key];
				if(htData != null)
				{
					Hashtable htDataAdditional = (Hashtable)lPetData[key];
					SWHelper.MergeHashtables(htData,htDataAdditional);
				}
				else
				{
					SWDebug.Log(key + " not found in petData ... creating");
					// The additional-data object itself is stored, not a copy. Items created this
					// way are not added to htVirtualItems, so GetVirtualItemData returns null for
					// them.
					htPetsData.Add(key,lPetData[key]);
				}
			}
		}
		Hashtable lMountData = (Hashtable) htAdditionalData["mounts"];
		if(lMountData != null)
		{
			foreach(string key in lMountData.Keys)
			{
				if(!key.StartsWith("@"))
				{
					Hashtable htData = (Hashtable) htMountsData[key];
					if(htData != null)
					{
						Hashtable htDataAdditional = (Hashtable)lMountData[key];
						SWHelper.MergeHashtables(htData,htDataAdditional);
					}
					else
					{
						SWDebug.Log(key + " not found in mountData ... creating");
						htMountsData.Add(key, lMountData[key]);
					}
				}
			}
		}
		Hashtable lCharData = (Hashtable) htAdditionalData["chars"];
		if(lCharData != null)
		{
			foreach(string key in lCharData.Keys)
			{
				if(!key.StartsWith("@"))
				{
					Hashtable htData = (Hashtable) htCharactersData[key];
					if(htData != null)
					{
						Hashtable htDataAdditional = (Hashtable)lCharData[key];
						SWHelper.MergeHashtables(htData,htDataAdditional);
					}
					else
					{
						SWDebug.Log(key + " not found in charData ... creating");
						htCharactersData.Add(key,lCharData[key]);
					}

				}
			}
		}
		Hashtable lBuffData = (Hashtable) htAdditionalData["buffs"];
		if(lBuffData != null)
		{
			foreach(string key in lBuffData.Keys)
			{
				if(!key.StartsWith("@"))
				{
					Hashtable htData = (Hashtable) htBuffData[key];
					if(htData != null)
					{
						Hashtable htDataAdditional = (Hashtable)lBuffData[key];
						SWHelper.MergeHashtables(htData,htDataAdditional);
					}
					else
					{
						SWDebug.Log(key + " not found in buffData ... creating");
						htBuffData.Add(key,lBuffData[key]);
					}
				}
			}
		}
		
		//remove keys which are not in AdditionalData (MockVersion)
		Hashtable lHtPetData = SWVStoreData.shared.GetPetDataList();
		// The keys are copied first, because removing from a Hashtable while enumerating its Keys
		// throws InvalidOperationException.
		ArrayList lSetPetDataKeys = new ArrayList(lHtPetData.Keys);
		foreach(string lKey in lSetPetDataKeys)
		{
			// Pets are always pruned, since lPetData is non-null at this point. Pruned items stay
			// in htVirtualItems.
			if(!lPetData.Contains(lKey))
			{
				lHtPetData.Remove(lKey);
			}
		}
		
		Hashtable lHtMountsData = SWVStoreData.shared.GetMountDataList();
		ArrayList lSetMountDataKeys = new ArrayList(lHtMountsData.Keys);
		foreach(string lKey in lSetMountDataKeys)
		{
			// A section that was absent leaves its table unpruned.
			if(lMountData != null && !lMountData.Contains(lKey))
			{
				lHtMountsData.Remove(lKey);
			}
		}
		
		Hashtable lHtCharacterData = SWVStoreData.shared.GetCharacterDataList();
		ArrayList lSetCharacterDataKeys = new ArrayList(lHtCharacterData.Keys);
		foreach(string lKey in lSetCharacterDataKeys)
		{
			if(lCharData != null && !lCharData.Contains(lKey))
			{
				lHtCharacterData.Remove(lKey);
			}
		}
		
		// The buff table is reached directly because no buff-list getter is used here; the pruning
		// rule is the same as for mounts and chars.
		Hashtable lHtBuffData = htBuffData;
		ArrayList lSetBuffDataKeys = new ArrayList(lHtBuffData.Keys);
		foreach(string lKey in lSetBuffDataKeys)
		{
			if(lBuffData != null && !lBuffData.Contains(lKey))
			{
				lHtBuffData.Remove(lKey);
			}
		}

	}
	
	
	//
	// Get Advantages
	//
	
	public string GetAdvantageDescription(Hashtable data, bool isRelative = false, bool isDoubleCR = false)
	{
		// Uses the "advantages" sub-table when present, else treats data itself as the advantage
		// table. Each known key that is present adds one line, in this method's fixed order, not
		// in data order.
		Hashtable lHtA = null;
		if(data.Contains("advantages")){

			lHtA = (Hashtable)data["advantages"];
		}
		else
		{
			lHtA = data; // mounts have only first level
		}
		
		string lTemp = string.Empty;
		if(lHtA.ContainsKey("score"))
		{
			// Concatenating with string.Empty turns the integer into text; integer keys drop any
			// fraction, e.g. 12.7 shows as the SafeIntCast result.
			string val = string.Empty + SWHelper.SafeIntCast(lHtA["score"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val#% score","#val#% score");
			// Relative mode prefixes the value with "+ ". With untranslated texts, {"score":10}
			// gives "+ 10% score\n" when isRelative is set and "10% score\n" otherwise.
			text = isRelative ? text.Replace("#val#","+ " + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			// Double spacing adds an empty line after each entry, so two entries give four newline
			// characters.
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}
		if(lHtA.ContainsKey("coins"))
		{
			string val = string.Empty + SWHelper.SafeIntCast(lHtA["coins"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val#% coins","#val#% coins");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	
		if(lHtA.ContainsKey("baby"))
		{
			string val = string.Empty + SWHelper.SafeIntCast(lHtA["baby"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# baby score","#val# baby score");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	

		if(lHtA.ContainsKey("crownPoints"))
		{
			string val = string.Empty + SWHelper.SafeIntCast(lHtA["crownPoints"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# crown score","#val# crown score");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}
		if(lHtA.ContainsKey("bchance"))
		{
			string val = string.Empty + SWHelper.SafeIntCast(lHtA["bchance"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# crown chance","#val# crown chance");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	
		if(lHtA.ContainsKey("magnet"))
		{
			// Timed effects use SafeFloatCast so fractional seconds such as 2.5 keep their
			// decimals.
			string val = string.Empty + SWHelper.SafeFloatCast(lHtA["magnet"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# sec magnet","#val# sec magnet");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}
		if(lHtA.ContainsKey("burst"))
		{
			string val = string.Empty + SWHelper.SafeFloatCast(lHtA["burst"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# sec burst","#val# sec burst");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}
		if(lHtA.ContainsKey("bridge"))
		{
			string val = string.Empty + SWHelper.SafeFloatCast(lHtA["bridge"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# sec bridge","#val# sec bridge");
			text = isRelative ? text.Replace("#val#","+ " + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}
		if(lHtA.ContainsKey("giant"))
		{
			string val = string.Empty + SWHelper.SafeFloatCast(lHtA["giant"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# sec giant","#val# sec giant");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	
		if(lHtA.ContainsKey("sDash"))
		{
			string val = string.Empty + SWHelper.SafeFloatCast(lHtA["sDash"]);
			isRelative = false;
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# m start dash","#val# m start dash");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	
		if(lHtA.ContainsKey("fDash"))
		{
			string val = string.Empty + SWHelper.SafeFloatCast(lHtA["fDash"]);
			isRelative = false;
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# m final dash","#val# m final dash");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	
		if(lHtA.ContainsKey("fDashBonus"))
		{
			string val = string.Empty + SWHelper.SafeFloatCast(lHtA["fDashBonus"]);
			isRelative = true;
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# m final dash","#val# m final dash");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	
		if(lHtA.ContainsKey("sDashBonus"))
		{
			string val = string.Empty + SWHelper.SafeFloatCast(lHtA["sDashBonus"]);
			isRelative = true;
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# m start dash","#val# m start dash");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	
		// Multiplier texts put an "x" before the value, e.g. 1.5 becomes "x1.5 start dash points",
		// or "x+ 1.5 …" in relative mode.
		if(lHtA.ContainsKey("sDashPointMulti"))
		{
			string val = string.Empty + SWHelper.SafeFloatCast(lHtA["sDashPointMulti"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"x#val# start dash points","x#val# start dash points");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	
		if(lHtA.ContainsKey("enemyPointMulti"))
		{
			string val = string.Empty + SWHelper.SafeFloatCast(lHtA["enemyPointMulti"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"x#val# enemy points","x#val# enemy points");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	
		if(lHtA.ContainsKey("flyLevelPointMulti"))
		{
			string val = string.Empty + SWHelper.SafeFloatCast(lHtA["flyLevelPointMulti"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"x#val# fly level points","x#val# fly level points");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}
		// Flag advantages count by the key's presence alone; their value is never read and no
		// number is shown.
		if(lHtA.ContainsKey("tripleJump"))
		{
			string text = Lang.GetText(SWGM.constants.LocDefault,"Triple Jump","Triple Jump");
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	
		if(lHtA.ContainsKey("glide"))
		{
			string text = Lang.GetText(SWGM.constants.LocDefault,"Glide","Glide");
			lTemp += text + "\n";
			if(isDoubleCR)
			{
				lTemp += "\n";
			}
		}	
		if(lHtA.ContainsKey("shield"))
		{
			string text = Lang.GetText(SWGM.constants.LocDefault,"Shield","Shield");
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}	
		if(lHtA.ContainsKey("ressurection"))
		{
			string text = Lang.GetText(SWGM.constants.LocDefault,"Ressurection","Ressurection");
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}
		// Fly level length and world distance are integer values, formatted the same way as score.
		if(lHtA.ContainsKey("flyLevelLength"))
		{
			string val = string.Empty + SWHelper.SafeIntCast(lHtA["flyLevelLength"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# length fly level","#val# length fly level");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}
		if(lHtA.ContainsKey("worldDistanceBonus"))
		{
			string val = string.Empty + SWHelper.SafeIntCast(lHtA["worldDistanceBonus"]);
			string text = Lang.GetText(SWGM.constants.LocDefault,"#val# world distance","#val# world distance");
			text = isRelative ? text.Replace("#val#","+ "  + val) : text.Replace("#val#",val);
			lTemp += text + "\n" ;
			if(isDoubleCR)
			{
				lTemp += "\n" ;
			}
		}
		// The result keeps a trailing newline, and it is an empty string when no known key is
		// present.
		return lTemp;
	}
	
	
	
	
	/// <summary>
	/// Writes the formatted value and its localized label for one advantage key into two text
	/// meshes. Format keys such as "format_percent" or "format_percent_plus" are picked by
	/// isRelative where the code offers both; a key not handled here leaves both meshes unchanged.
	/// </summary>
	public void SetAdvantageDescription(tk2dTextMesh textDesc, tk2dTextMesh textValue, string key, object value, bool isRelative = false)
	{
		if(key.Equals("baby"))
		{
			//
			// baby
			//
			string strValue = string.Empty + SWHelper.SafeIntCast(value);
			// Baby always uses the multiplier format, whatever isRelative is, and shares the
			// "Crown Score" label with crownPoints.
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_multiplicator",new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Crown Score");
		}
		else if(key.Equals("bchance"))
		{
			//
			// bchance
			//
			string strValue = string.Empty + SWHelper.SafeIntCast(value);
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_percent_plus" : "format_percent",new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Crown Chance");
		}
		else if(key.Equals("crownPoints"))
		{
			//
			// crownPoints
			//
			string strValue = string.Empty + SWHelper.SafeIntCast(value);
			// Crown points always use the plus format, so a value of 3 is passed in as "#value#" =
			// "3" to "format_plus".
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_plus",new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Crown Score");
		}
		else if(key.Equals("score"))
		{
			//
			// Score
			//
			string strValue = string.Empty + SWHelper.SafeIntCast(value);		
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_percent_plus" : "format_percent" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Score");
		}
		else if(key.Equals("coins"))
		{
			//
			// Coins
			//
			string strValue = string.Empty + SWHelper.SafeIntCast(value);			
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_percent_plus" : "format_percent" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Coins");
		}
		else if(key.Equals("magnet"))
		{
			//
			// Magnet
			//
			string strValue = string.Empty + SWHelper.SafeFloatCast(value);		
			// Seconds-based effects use the float value, so 2.5 seconds is passed in as "2.5".
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_seconds_plus" : "format_seconds" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Magnet");
		}
		else if(key.Equals("burst"))
		{
			//
			// Burst
			//
			string strValue = string.Empty + SWHelper.SafeFloatCast(value);
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_seconds_plus" : "format_seconds" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Speedburst");
		}
		else if(key.Equals("bridge"))
		{
			//
			// Bridge
			//
			string strValue = string.Empty + SWHelper.SafeFloatCast(value);	
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_seconds_plus" : "format_seconds" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Bridges");
		}
		else if(key.Equals("giant"))
		{
			//
			// Giant
			//
			string strValue = string.Empty + SWHelper.SafeFloatCast(value);	
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_seconds_plus" : "format_seconds" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Giant");
		}
		else if(key.Equals("sDash"))
		{
			//
			// sDash
			//
			string strValue = string.Empty + SWHelper.SafeFloatCast(value);	
			isRelative = false;
			// Start dash always shows the plain meters format, while sDashBonus below always shows
			// the plus variant.
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_meters_plus" : "format_meters" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Start Dash");
		}
		else if(key.Equals("sDashBonus"))
		{
			//
			// sDashBonus
			//
			string strValue = string.Empty + SWHelper.SafeFloatCast(value);	
			isRelative = true;
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_meters_plus" : "format_meters" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Start Dash");
		}
		else if(key.Equals("fDash"))
		{
			//
			// fDash
			//
			string strValue = string.Empty + SWHelper.SafeFloatCast(value);	
			isRelative = false;
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_meters_plus" : "format_meters" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Final Dash");
		}
		else if(key.Equals("fDashBonus"))
		{
			//
			// fDashBonus
			//
			string strValue = string.Empty + SWHelper.SafeFloatCast(value);	
			isRelative = true;
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_meters_plus" : "format_meters" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Final Dash");
		}
		else if(key.Equals("sDashPointMulti"))
		{
			//
			// sDashPointMulti
			//
			string strValue = string.Empty + SWHelper.SafeFloatCast(value);	
			// Point multipliers always use the multiplier format and ignore isRelative.
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_multiplicator",new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Start Dash Points");
		}
		if(key.Equals("enemyPointMulti"))
		{
			//
			// enemyPointMulti
			//
			string strValue = string.Empty + SWHelper.SafeFloatCast(value);
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_multiplicator",new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Enemy Points");
		}
		else if(key.Equals("flyLevelPointMulti"))
		{
			//
			// flyLevelPointMulti
			//
			string strValue = string.Empty + SWHelper.SafeFloatCast(value);		
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_multiplicator",new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Fly Level Points");
		}
		else if(key.Equals("enemyGarlianPointBonus"))
		{
			// The enemy point bonuses are integer values shown with the plus format.
			string strValue = string.Empty + SWHelper.SafeIntCast(value);		
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_plus",new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Garlian Point Bonus");
		}
		else if(key.Equals("enemyBigGarlianPointBonus"))
		{
			string strValue = string.Empty + SWHelper.SafeIntCast(value);		
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_plus",new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Big Garlian Point Bonus");
		}
		else if(key.Equals("enemyCloudPointBonus"))
		{
			string strValue = string.Empty + SWHelper.SafeIntCast(value);		
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_plus",new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Ghost Cloud Point Bonus");
		}
		else if(key.Equals("enemySpikePointBonus"))
		{
			string strValue = string.Empty + SWHelper.SafeIntCast(value);		
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_plus",new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Spike Point Bonus");
		}
		else if(key.Equals("enemySkunkPointBonus"))
		{
			string strValue = string.Empty + SWHelper.SafeIntCast(value);		
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_plus",new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Skunk Point Bonus");
		}
		else if(key.Equals("tripleJump"))
		{
			textDesc.text = SWHelper.GetLocalizedString("Triple Jump");
			// Flag keys have no value, so the value mesh's GameObject is hidden; this method never
			// turns it on again, so a reused mesh stays hidden until other code does.
			textValue.gameObject.SetActive(false);
		}
		else if(key.Equals("shield"))
		{
			textDesc.text = SWHelper.GetLocalizedString("Shield");
			textValue.gameObject.SetActive(false);
		}
		else if(key.Equals("glide"))
		{
			textDesc.text = SWHelper.GetLocalizedString("Glide");
			textValue.gameObject.SetActive(false);
		}
		else if(key.Equals("ressurection"))
		{
			textDesc.text = SWHelper.GetLocalizedString("Ressurection");
			textValue.gameObject.SetActive(false);
		}
		else if(key.Equals("flyLevelLength"))
		{
			string strValue = string.Empty + SWHelper.SafeIntCast(value);		
			// Fly level length always uses "format_length_plus", whatever isRelative is.
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString("format_length_plus" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("Fly Level");
		}
		else if(key.Equals("worldDistanceBonus"))
		{
			string strValue = string.Empty + SWHelper.SafeIntCast(value);		
			textValue.text = SWHelper.GetLocalizedPlaceholderExchangedString(isRelative ? "format_percent_plus" : "format_percent" ,new Hashtable(){ {"#value#",strValue} });
			textDesc.text = SWHelper.GetLocalizedString("World Distance");
		}
	}
	
	//
	// Character
	//
	public Hashtable GetCharacterData(string shortCode)
	{
		// Unlike the mount and pet lookups, this checks the key explicitly; both styles return
		// null for an unknown code.
		return htCharactersData.ContainsKey(shortCode) ? (Hashtable)htCharactersData[shortCode] : null;
	}
	
	public Hashtable GetCharacterDataList()
	{
		return htCharactersData;
	}
	
	public int GetCharacterAdvantageScore(string shortCode)
	{
		// Each character advantage getter requires a known shortCode whose entry has an
		// "advantages" table; otherwise it throws NullReferenceException. A missing advantage key
		// returns 0, 0f or false.
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("score") ? SWHelper.SafeIntCast(lAdvantage["score"]) : 0 ;
	}
	
	public int GetCharacterAdvantageCoins(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("coins") ? SWHelper.SafeIntCast(lAdvantage["coins"]) : 0 ;
	}
	
	public float GetCharacterAdvantageMagnet(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("magnet") ? SWHelper.SafeFloatCast(lAdvantage["magnet"]) : 0f ;
	}
	
	public float GetCharacterAdvantageSpeedburst(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("burst") ? SWHelper.SafeFloatCast(lAdvantage["burst"]) : 0f ;
	}
	
	public float GetCharacterAdvantageBridge(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("bridge") ? SWHelper.SafeFloatCast(lAdvantage["bridge"]) : 0f ;
	}
	
	public float GetCharacterAdvantageGiant(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("giant") ? SWHelper.SafeFloatCast(lAdvantage["giant"]) : 0f ;
	}
	
	public float GetCharacterAdvantageBabyMulti(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		// For characters, a missing baby multiplier defaults to 0, while the pet version defaults
		// to 1.
		return lAdvantage.Contains("baby") ? SWHelper.SafeFloatCast(lAdvantage["baby"]) : 0f ;
	}
	
	public int GetCharacterAdvantageCrownPoints(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("crownPoints") ? SWHelper.SafeIntCast(lAdvantage["crownPoints"]) : 0 ;
	}
	
	public float GetCharacterAdvantageStartDash(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("sDash") ? SWHelper.SafeFloatCast(lAdvantage["sDash"]) : 0f ;
	}		
	public float GetCharacterAdvantageFinalDash(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("fDash") ? SWHelper.SafeFloatCast(lAdvantage["fDash"]) : 0f ;
	}
	
	public float GetCharacterAdvantageFinalDashBonus(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("fDashBonus") ? SWHelper.SafeFloatCast(lAdvantage["fDashBonus"]) : 0f ;
	}
		
	public float GetCharacterAdvantageStartDashPointMultiplier(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("sDashPointMulti") ? SWHelper.SafeFloatCast(lAdvantage["sDashPointMulti"]) : 0f ;
	}
	public float GetCharacterAdvantageStartDashBonus(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("sDashBonus") ? SWHelper.SafeFloatCast(lAdvantage["sDashBonus"]) : 0f ;
	}
	public float GetCharacterAdvantageEnemyPointsMultiplier(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemyPointMulti") ? SWHelper.SafeFloatCast(lAdvantage["enemyPointMulti"]) : 0f ;
	}
	public float GetCharacterAdvantageFlyLevelPointMultiplier(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("flyLevelPointMulti") ? SWHelper.SafeFloatCast(lAdvantage["flyLevelPointMulti"]) : 0f ;
	}
	public int GetCharacterAdvantageFlyLevelLength(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("flyLevelLength") ? SWHelper.SafeIntCast(lAdvantage["flyLevelLength"]) : 0 ;
	}
	
	public bool GetCharacterAdvantageTripleJump(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		// Presence alone decides; a stored value of false or 0 still returns true.
		return lAdvantage.ContainsKey("tripleJump") ? true : false ;
	}
	
	public bool GetCharacterAdvantageGlide(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("glide") ? true : false ;
	}
	
	public bool GetCharacterAdvantageShield(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("shield") ? true : false ;
	}
	
	public bool GetCharacterAdvantageRessurection(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("ressurection") ? true : false ;
	}
	
	public int GetCharacterAdvantageEnemyGarlianPointBonus(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemyGarlianPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemyGarlianPointBonus"]) : 0 ;
	}
	
	public int GetCharacterAdvantageEnemyBigGarlianPointBonus(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemyBigGarlianPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemyBigGarlianPointBonus"]) : 0 ;
	}
	
	public int GetCharacterAdvantageEnemyCloudPointBonus(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemyCloudPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemyCloudPointBonus"]) : 0 ;
	}
	
	public int GetCharacterAdvantageEnemySpikePointBonus(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemySpikePointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemySpikePointBonus"]) : 0 ;
	}
	
	public int GetCharacterAdvantageEnemySkunkPointBonus(string shortCode)
	{
		Hashtable lData = GetCharacterData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemySkunkPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemySkunkPointBonus"]) : 0 ;
	}
	
	/// <summary>
	/// Character entries have "advantages", so GetAdvantageDescription uses that sub-table.
	/// </summary>
	public string GetCharacterAdvantageDescription(string shortCode, bool isRelative = false, bool doubleCR = false)
	{
		Hashtable lData = GetCharacterData(shortCode);
		return GetAdvantageDescription(lData, isRelative, doubleCR);
	}
	// 
	// Mounts
	//
		public Hashtable GetMountData(string shortCode)
	{
		// Returns null for an unknown shortCode; the mount advantage getters then throw when they
		// read "advantages".
		return (Hashtable)htMountsData[shortCode];
	}
	
	public Hashtable GetMountDataList()
	{
		return htMountsData;
	}
	
	/// <summary>
	/// Mount getters mirror the character ones: they need an existing entry with an "advantages"
	/// table and return 0 when a key is missing.
	/// </summary>
	public int GetMountAdvantageScore(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("score") ? SWHelper.SafeIntCast(lAdvantage["score"]) : 0 ;
	}
	
	public int GetMountAdvantageCoins(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("coins") ? SWHelper.SafeIntCast(lAdvantage["coins"]) : 0 ;
	}
	
	public float GetMountAdvantageMagnet(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("magnet") ? SWHelper.SafeFloatCast(lAdvantage["magnet"]) : 0f ;
	}
	
	public float GetMountAdvantageSpeedburst(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("burst") ? SWHelper.SafeFloatCast(lAdvantage["burst"]) : 0f ;
	}
	
	public float GetMountAdvantageBridge(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("bridge") ? SWHelper.SafeFloatCast(lAdvantage["bridge"]) : 0f ;
	}
	
	public float GetMountAdvantageGiant(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("giant") ? SWHelper.SafeFloatCast(lAdvantage["giant"]) : 0f ;
	}
	
	public float GetMountAdvantageBabyMulti(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("baby") ? SWHelper.SafeFloatCast(lAdvantage["baby"]) : 0f ;
	}
	
	public int GetMountAdvantageCrownPoints(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("crownPoints") ? SWHelper.SafeIntCast(lAdvantage["crownPoints"]) : 0 ;
	}
	
	public float GetMountAdvantageStartDash(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("sDash") ? SWHelper.SafeFloatCast(lAdvantage["sDash"]) : 0f ;
	}		
	public float GetMountAdvantageFinalDash(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("fDash") ? SWHelper.SafeFloatCast(lAdvantage["fDash"]) : 0f ;
	}
	
		public float GetMountAdvantageFinalDashBonus(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("fDashBonus") ? SWHelper.SafeFloatCast(lAdvantage["fDashBonus"]) : 0f ;
	}
		
	public float GetMountAdvantageStartDashPointMultiplier(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("sDashPointMulti") ? SWHelper.SafeFloatCast(lAdvantage["sDashPointMulti"]) : 0f ;
	}
	public float GetMountAdvantageStartDashBonus(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("sDashBonus") ? SWHelper.SafeFloatCast(lAdvantage["sDashBonus"]) : 0f ;
	}
	public float GetMountAdvantageEnemyPointsMultiplier(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemyPointMulti") ? SWHelper.SafeFloatCast(lAdvantage["enemyPointMulti"]) : 0f ;
	}
	public float GetMountAdvantageFlyLevelPointMultiplier(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("flyLevelPointMulti") ? SWHelper.SafeFloatCast(lAdvantage["flyLevelPointMulti"]) : 0f ;
	}
	public int GetMountAdvantageFlyLevelLength(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("flyLevelLength") ? SWHelper.SafeIntCast(lAdvantage["flyLevelLength"]) : 0 ;
	}
	
	public bool GetMountAdvantageTripleJump(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("tripleJump") ? true : false ;
	}
	
	public bool GetMountAdvantageGlide(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("glide") ? true : false ;
	}
	
	public bool GetMountAdvantageRessurection(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("ressurection") ? true : false ;
	}
	
	public bool GetMountAdvantageShield(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("shield") ? true : false ;
	}
	
	/// <summary>
	/// Integer world distance bonus; only mounts have a getter for it in this class.
	/// </summary>
	public int GetMountAdvantageWorldDistancBonus(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("worldDistanceBonus") ? SWHelper.SafeIntCast(lAdvantage["worldDistanceBonus"]) : 0 ;
	}
	
	public int GetMountAdvantageEnemyGarlianPointBonus(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemyGarlianPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemyGarlianPointBonus"]) : 0 ;
	}
	
	public int GetMountAdvantageEnemyBigGarlianPointBonus(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemyBigGarlianPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemyBigGarlianPointBonus"]) : 0 ;
	}
	
	public int GetMountAdvantageEnemyCloudPointBonus(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemyCloudPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemyCloudPointBonus"]) : 0 ;
	}
	
	public int GetMountAdvantageEnemySpikePointBonus(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemySpikePointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemySpikePointBonus"]) : 0 ;
	}
	
	public int GetMountAdvantageEnemySkunkPointBonus(string shortCode)
	{
		Hashtable lData = GetMountData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemySkunkPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemySkunkPointBonus"]) : 0 ;
	}
	
	/// <summary>
	/// If a mount entry has no "advantages" sub-table, the description is built from its top-level
	/// keys instead.
	/// </summary>
	public string GetMountAdvantageDescription(string shortCode, bool isRelative = false, bool doubleCR = false)
	{
		Hashtable lData = GetMountData(shortCode);
		return GetAdvantageDescription(lData, isRelative, doubleCR);
	}	
	//
	// PETS
	//
	
	public Hashtable GetPetData(string shortCode)
	{
		// Returns null for an unknown pet; callers below read from it without checking.
		return (Hashtable)htPetsData[shortCode];
	}
	
	public Hashtable GetPetDataList()
	{
		return htPetsData;
	}

	public int MaximumPetRarity 
	{
		get 
		{
			// Scans every pet and keeps the highest integer "rarity". Pets without the key are
			// ignored, and an empty table gives 0. Example: rarities 1, 3, 2 give 3.
			int lRarityMax = 0;
			foreach(string lSC in htPetsData.Keys)
			{
				Hashtable lData = (Hashtable) htPetsData[lSC];
				if(lData.ContainsKey("rarity") && SWHelper.SafeIntCast(lData["rarity"]) > lRarityMax)
				{
					lRarityMax = SWHelper.SafeIntCast(lData["rarity"]);
			}
			
		}
		return lRarityMax;
	
		}
	}
	
	

	
	public string GetPetAdvantageDescription(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		// Uses default arguments, so pet descriptions are always absolute and single-spaced.
		return GetAdvantageDescription(lData);
	}
	
	
	
	public bool IsPetGrounded(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		// Any positive "grounded" value counts as grounded; zero or negative values do not.
		int lVal = SWHelper.SafeIntCast(lData["grounded"]);
		return lVal > 0 ? true : false;
	
	}
	//
	// PET ADVANTAGES
	//
	
	public int GetPetAdvantageScore(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("score") ? SWHelper.SafeIntCast(lAdvantage["score"]) : 0 ;
	}
	
	public int GetPetAdvantageCoins(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("coins") ? SWHelper.SafeIntCast(lAdvantage["coins"]) : 0 ;
	}
	
	public float GetPetAdvantageMagnet(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("magnet") ? SWHelper.SafeFloatCast(lAdvantage["magnet"]) : 0f ;
	}
	
	public float GetPetAdvantageSpeedburst(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("burst") ? SWHelper.SafeFloatCast(lAdvantage["burst"]) : 0f ;
	}
	
	public float GetPetAdvantageBridge(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("bridge") ? SWHelper.SafeFloatCast(lAdvantage["bridge"]) : 0f ;
	}
	
	public float GetPetAdvantageGiant(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("giant") ? SWHelper.SafeFloatCast(lAdvantage["giant"]) : 0f ;
	}
	
	/// <summary>
	/// Crown chance is read as a float here, while both description methods format it as an
	/// integer.
	/// </summary>
	public float GetPetAdvantageCrownChance(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.Contains("bchance") ? SWHelper.SafeFloatCast(lAdvantage["bchance"]) : 0f ;
	}
	
	public float GetPetAdvantageBabyMulti(string shortCode)
	{
		// Logs on every call, so calling it every frame floods the log.
		SWDebug.Log("Code:" + shortCode);
		Hashtable lData = GetPetData(shortCode);
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		// A missing baby multiplier defaults to 1 here, unlike the character and mount versions,
		// which default to 0.
		return lAdvantage.Contains("baby") ? SWHelper.SafeFloatCast(lAdvantage["baby"]) : 1f ;
	}
	
	public int GetPetAdvantageFlyLevelLength(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("flyLevelLength") ? SWHelper.SafeIntCast(lAdvantage["flyLevelLength"]) : 0 ;
	}
	
	public float GetPetAdvantageFinalDash(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("fDash") ? SWHelper.SafeFloatCast(lAdvantage["fDash"]) : 0f ;
	}
	
	public float GetPetAdvantageFinalDashBonus(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("fDashBonus") ? SWHelper.SafeFloatCast(lAdvantage["fDashBonus"]) : 0f ;
	}
	
	public float GetPetAdvantageStartDash(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("sDash") ? SWHelper.SafeFloatCast(lAdvantage["sDash"]) : 0f ;
	}
	
	public float GetPetAdvantageStartDashBonus(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("sDashBonus") ? SWHelper.SafeFloatCast(lAdvantage["sDashBonus"]) : 0f ;
	}
	
	public int GetPetAdvantageEnemyGarlianPointBonus(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemyGarlianPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemyGarlianPointBonus"]) : 0 ;
	}
	
	public int GetPetAdvantageEnemyBigGarlianPointBonus(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemyBigGarlianPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemyBigGarlianPointBonus"]) : 0 ;
	}
	
	public int GetPetAdvantageEnemyCloudPointBonus(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemyCloudPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemyCloudPointBonus"]) : 0 ;
	}
	
	public int GetPetAdvantageEnemySpikePointBonus(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemySpikePointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemySpikePointBonus"]) : 0 ;
	}
	
	public int GetPetAdvantageEnemySkunkPointBonus(string shortCode)
	{
		Hashtable lData = GetPetData(shortCode);
		
		Hashtable lAdvantage = (Hashtable) lData["advantages"];
		return lAdvantage.ContainsKey("enemySkunkPointBonus") ? SWHelper.SafeIntCast(lAdvantage["enemySkunkPointBonus"]) : 0 ;
	}

	
	
	//
	// Token
	//
	public Hashtable GetTokenData(string shortCode)
	{
		// Returns null for an unknown token code.
		if(htTokenData.Contains(shortCode))
		{
			return (Hashtable)htTokenData[shortCode];
		}
		else
		{
			return null;
		}		
	}	

	public int GetSummonPetCost(int summonType) 
	{
		// Any positive summonType selects the premium summon token; 0 or a negative value selects
		// the regular one. Example: 1 gives premium, 0 gives regular.
		string tokenSC = summonType > 0 ?  SWGM.constants.scTokenSummonPremium : SWGM.constants.scTokenSummon;
		Hashtable lData = (Hashtable)htTokenData[tokenSC];
		// currency1Cost is always present because SetVStoreData defaults it to 0; a missing summon
		// token throws NullReferenceException.
		return SWHelper.SafeIntCast(lData["currency1Cost"]);
	}

	public string GetSummonPetTitle(int summonType) 
	{
		string tokenSC = summonType > 0 ?  SWGM.constants.scTokenSummonPremium : SWGM.constants.scTokenSummon;
		Hashtable lData = (Hashtable)htTokenData[tokenSC];
		// The displayed title is the token's "name" field, cast straight to string.
		return (string) lData["name"];
	}

	//
	// Buff
	//
	public Hashtable GetBuffDataList()
	{
		return htBuffData;
	}
	
	public Hashtable GetBuffData(string shortCode)
	{
		// Null-safe even before SetVStoreData has run, unlike GetVirtualItemData below, which
		// needs htVirtualItems to exist.
		if(htBuffData != null && htBuffData.ContainsKey(shortCode))
		{
			return (Hashtable)htBuffData[shortCode];
		}
		else
		{
			return null;
		}		
	}
	
	public Hashtable GetVirtualItemData(string shortCode)
	{
		if(htVirtualItems.ContainsKey(shortCode))
		{
			return (Hashtable)htVirtualItems[shortCode];
		}
		else
		{
			return null;
		}		
	}
	
	/// <summary>
	/// Copies selected sections of a game-data response under local key names, e.g. "generalCost"
	/// becomes "costGeneral" and "levelupUserAdvantages" becomes "advantagesUserRank".
	/// </summary>
	public void ProcessGameData(Hashtable htData)
	{
		if(htGameData == null)
		{
			htGameData = new Hashtable();
		}
		else
		{
			htGameData.Clear();
		}
		// Assigning through the indexer stores null for a missing source key, so ContainsKey is
		// still true but the value is null; the getters then return null.
		htGameData["levelupChars"] = htData["levelupChars"];
		htGameData["levelupMounts"] = htData["levelupMounts"];
		htGameData["costGeneral"] = htData["generalCost"];
		htGameData["advantagesFriendpoints"] = htData["friendpointsAdvantages"];
		htGameData["advantagesUserRank"] = htData["levelupUserAdvantages"];
		htGameData["miscRewards"] = htData["miscRewards"];

		htGameData["friendInviteReward"] = htData["gdFriendInviteReward"];
		htGameData["friendInviteSentReward"] = htData["gdFriendInviteSentReward"];


	}
	
	public Hashtable GetGameDataLevelUpCharacters()
	{
		return htGameData == null ? null : (Hashtable)htGameData["levelupChars"];
	}
	
	public Hashtable GetGameDataLevelUpMounts()
	{
		return htGameData == null ? null : (Hashtable)htGameData["levelupMounts"];
	}
	
	public Hashtable GetGameDataAdvantagesFriendpoints()
	{
		return htGameData == null ? null : (Hashtable)htGameData["advantagesFriendpoints"];
	}
	
	public Hashtable GetGameDataAdvantagesUserRank()
	{
		return htGameData == null ? null : (Hashtable)htGameData["advantagesUserRank"];
	}
	
	/// <summary>
	/// Reads costGeneral.vitems[item][currency] as an integer. Example: if vitems has item A with
	/// currency B = 5, the result is 5. Any missing level logs an error and returns -1.
	/// </summary>
	public int GetVirtualItemCostInVirtualItem(string shortCodeItem, string shortCodeItemCurrency)
	{
		Hashtable lHtGeneral = htGameData == null ? null : (Hashtable)htGameData["costGeneral"];
		Hashtable lHtCost = lHtGeneral == null ? null : (Hashtable)lHtGeneral["vitems"];
		if(lHtCost == null)
		{
			SWDebug.LogError("Hashtable 'costGeneral' not found");
			return -1;
		}
		
		if(!lHtCost.Contains(shortCodeItem))
		{
			SWDebug.LogError(shortCodeItem + " not found!");
			return -1;
		}
		
		if(!((Hashtable) lHtCost[shortCodeItem]).Contains(shortCodeItemCurrency))
		{
			SWDebug.LogError(shortCodeItemCurrency + "not found!");
			return -1;
		}
		return SWHelper.SafeIntCast(((Hashtable)lHtCost[shortCodeItem])[shortCodeItemCurrency]);		
	}
	
	/// <summary>
	/// These three properties return -1 when the fusion cost data is missing, so callers must not
	/// treat the result as a real price without checking.
	/// </summary>
	public int costRarePetCost
	{
		get
		{
			return GetVirtualItemCostInVirtualItem(SWGM.constants.scFusionTokenPetRarityR2,SWGM.constants.scFusionGemRare);
		}
	}
	
	public int costVeryRarePetCost
	{
		get
		{
			return GetVirtualItemCostInVirtualItem(SWGM.constants.scFusionTokenPetRarityR3,SWGM.constants.scFusionGemVeryRare);
		}
	}
	
	public int costEpicPetCost
	{
		get
		{
			return GetVirtualItemCostInVirtualItem(SWGM.constants.scFusionTokenPetRarityR4,SWGM.constants.scFusionGemEpic);
		}
	}
	
	public Hashtable miscRewards
	{
		get
		{
			// Null when game data is unset or has no miscRewards; an entry that is present but
			// null also yields null.
			return htGameData == null ? null : htGameData.ContainsKey("miscRewards") ? (Hashtable)htGameData["miscRewards"] : null;
		}
	}
	
	public Hashtable rewardFacebookConnect
	{
		get
		{
			// Reads the miscRewards property up to three times, each a fresh lookup, and returns
			// null at any missing level.
			return miscRewards == null ? null : miscRewards.ContainsKey("FacebookConnect") ? (Hashtable)miscRewards["FacebookConnect"] : null;	
		}
	}
	
	public Hashtable rewardInviteFacebookFriends
	{
		get
		{
			// Filled by ProcessGameData from "gdFriendInviteReward"; InitTestData does not set it.
			return htGameData == null ? null : htGameData.ContainsKey("friendInviteReward") ? (Hashtable)htGameData["friendInviteReward"] : null;	
		}
	}
	
	public Hashtable rewardInviteFacebookFriendsSent
	{
		get
		{
			return htGameData == null ? null : htGameData.ContainsKey("friendInviteSentReward") ? (Hashtable)htGameData["friendInviteSentReward"] : null;	
		}
	}
	
	// PPU Store
	
	public void SetAdditionalPPUData(Hashtable addData)
	{
		// Only enriches PPU items that already exist: unknown keys are logged and dropped, unlike
		// SetVStoreAdditionalData, which adds them. Keys starting with "@" are skipped here too.
		foreach(string key in addData.Keys)
		{
			if(!key.StartsWith("@"))
			{
				Hashtable htData = (Hashtable) htPPUData[key];
				if(htData != null)
				{
					Hashtable htDataAdditional = (Hashtable)addData[key];
					SWHelper.MergeHashtables(htData,htDataAdditional);
				}
				else
				{
					SWDebug.Log(key + " not found in htPPUData ... doing nothing");
				}
			}
		}
	}
	
	public Hashtable GetPPUData(string shortCode)
	{
		// Returns null for an unknown code; it throws only if SetVStoreData has not created the
		// table yet.
		return (Hashtable)htPPUData[shortCode];
	}
	
	public void SetPPUStoreList(Hashtable ppuStoreData)
	{
		// Stores the caller's table by reference; later changes the caller makes are visible here.
		htPPUStoreList = ppuStoreData;
	}
	
	public ArrayList GetPPUStoreList(string key)
	{
		if(htPPUStoreList.ContainsKey(key))
		{
			return (ArrayList) htPPUStoreList[key];
		}
		return null;
	}


	/// <summary>
	/// Returns the special packs sorted in place by "index", or null with an error log when no list
	/// is set.
	/// </summary>
	public ArrayList GetSpecialPackShopList()
	{
		if(listSpecialPacks != null)
		{

			//remove unneeded entrys for PlayphoneBilling
			if(SWProjectSettings.androidVersion == AndroidVersion.Playphone)
			{
				// On the Android billing variant checked here, only packs whose "ppBillingId" is
				// among the wrapper's in-app products are kept. The filtered list replaces the
				// stored one, so the dropped packs are gone until SetSpecialPacks runs again,
				// including for GetInAppData.
				ArrayList listNew = new ArrayList();
				foreach(Hashtable ht in listSpecialPacks)
				{
					
					if(ht.ContainsKey("ppBillingId") && PlayphoneWrapper.current != null && PlayphoneWrapper.current.inAppProducts != null && PlayphoneWrapper.current.inAppProducts.ContainsKey(SWHelper.SafeStringCast(ht["ppBillingId"])))
					{
						listNew.Add(ht);
					}
				}
				listSpecialPacks = listNew;
			}
			// Sorting mutates the stored list, so every holder of it sees the new order.
			listSpecialPacks.Sort(new IndexCompare());

		}
		else
		{
			Debug.LogError("listSpecialPacks is null!");
		}
		return listSpecialPacks;
	}

	public Hashtable GetRewardedVideoData()
	{
		// Returns the first extras entry whose "type" is "videoReward", as the live Hashtable, or
		// null when the list is unset, empty or has no such entry.
		if(listExtrasAdditionalPacks != null && listExtrasAdditionalPacks.Count > 0)
		{
			foreach(Hashtable h in listExtrasAdditionalPacks)
			{
				if(h.ContainsKey("type") &&  SWHelper.SafeStringCast(h["type"]).Equals("videoReward"))
				{
					return h;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns 0 both when there is no video entry and when it has no "remaining" key, so callers
	/// cannot tell these cases apart.
	/// </summary>
	public int GetRemainingDailyVideos()
	{
		Hashtable h = GetRewardedVideoData();
		if(h != null)
		{
			if(h.ContainsKey("remaining"))
			{
				return SWHelper.SafeIntCast(h["remaining"]);
			}
			else
			{
				return 0;
			}
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Writes into the Hashtable held in listExtrasAdditionalPacks, so later
	/// GetRemainingDailyVideos calls read the new value. Without a video entry the value is dropped
	/// with a warning.
	/// </summary>
	public void SetRemainingDailyVideos(int value)
	{
		Hashtable h = GetRewardedVideoData();
		if(h == null) 
		{
			Debug.LogWarning ("There's no remaining video data. aborting");
			return;
		}

		if(h.ContainsKey("remaining"))
		{
			h["remaining"] = value;
		} else {
			h.Add ("remaining",value);
		}
	}




	/// <summary>
	/// Sorts the stored extras list in place by "index" and returns it, or null with an error log.
	/// </summary>
	public ArrayList GetExtrasAdditionalPacksList()
	{
		if(listExtrasAdditionalPacks != null)
		{
			listExtrasAdditionalPacks.Sort(new IndexCompare());
		}
		else
		{
			Debug.LogError("listExtrasAdditionalPacks is null!");
		}
		return listExtrasAdditionalPacks;
	}



	/// <summary>
	/// Free gold offers are ordered by "amount", smallest first, in place on the stored list.
	/// </summary>
	public ArrayList GetFreeGoldOfferShopList()
	{
		if(listFreeGoldOffer != null)
		{
			listFreeGoldOffer.Sort(new AmountCompare());
		}
		else
		{
			Debug.LogError("FreeGoldOfferList is null!");
		}
		return listFreeGoldOffer;
	}

	/// <summary>
	/// Returns the live gold table; changes made by callers affect later shop lists.
	/// </summary>
	public Hashtable GetGoldShopTable()
	{
		return htShopGold;
	}
	
	/// <summary>
	/// Hashtable enumeration order is unspecified, so the values are copied into a new list and
	/// sorted by amount to get a stable display order. The list is new on each call, but its
	/// entries are the shared Hashtables.
	/// </summary>
	public ArrayList GetGoldShopList()
	{
		ArrayList lList = new ArrayList();
		foreach(string lKey in htShopGold.Keys)
		{
			lList.Add(htShopGold[lKey]);
		}
		lList.Sort(new AmountCompare());
		return lList;
	}

	public Hashtable GetHeartsShopTable()
	{
		return htShopHearts;
	}
	
	/// <summary>
	/// Same as the gold list, built from the hearts table.
	/// </summary>
	public ArrayList GetHeartsShopList()
	{
		ArrayList lList = new ArrayList();
		foreach(string lKey in htShopHearts.Keys)
		{
			lList.Add(htShopHearts[lKey]);
		}
		lList.Sort(new AmountCompare());
		return lList;
	}
	
	public Hashtable GetSkullsShopTable()
	{
		return htShopSkulls;
	}

	/// <summary>
	/// Looks up a pack by its "productIdIOS" value: skull packs first, then special packs, and the
	/// first match wins. Returns null when nothing matches or both sources are unset.
	/// </summary>
	public Hashtable  GetInAppData(string productId)
	{
		if(htShopSkulls != null)
		{
			foreach(Hashtable lHT in htShopSkulls.Values)
			{
				if(lHT.ContainsKey("productIdIOS") && SWHelper.SafeStringCast(lHT["productIdIOS"]).Equals(productId))
				{
					return lHT;
				}
			}
		}
		if(listSpecialPacks != null)
		{
			foreach(Hashtable ht in listSpecialPacks)
			{
				if(ht.ContainsKey("productIdIOS") && SWHelper.SafeStringCast(ht["productIdIOS"]).Equals(productId))
				{
					return ht;
				}
			}
		}
		return null;
	}
	
	public ArrayList GetSkullsShopList()
	{
		ArrayList lList = new ArrayList();
		foreach(string lKey in htShopSkulls.Keys)
		{
			// Only skull packs that carry a "productIdANDROID" key are listed.
			if(((Hashtable)htShopSkulls[lKey]).ContainsKey("productIdANDROID"))
			{

				//remove unneeded entrys for PlayphoneBilling
				if(SWProjectSettings.androidVersion != AndroidVersion.Playphone || (SWProjectSettings.androidVersion == AndroidVersion.Playphone && ((Hashtable)htShopSkulls[lKey]).ContainsKey("ppBillingId") && PlayphoneWrapper.current != null && PlayphoneWrapper.current.inAppProducts != null && PlayphoneWrapper.current.inAppProducts.ContainsKey(SWHelper.SafeStringCast(((Hashtable)htShopSkulls[lKey])["ppBillingId"]))))
				{

					lList.Add(htShopSkulls[lKey]);
				}
			}
		}
		// Sorted by amount, smallest first, for the same display-order reason as the gold list.
		lList.Sort(new AmountCompare());
		return lList;
	}

    /// <summary>
    /// Sorts the caller's list in place by "index". Every element must be a Hashtable, or the
    /// comparer's cast fails during the sort.
    /// </summary>
    public void SortListOnIndex(ArrayList list)
    {
        list.Sort(new IndexCompare());
    }

}
