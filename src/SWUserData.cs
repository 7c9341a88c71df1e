/*
 * Holds the signed-in player's account state as loosely typed hashtables taken from server
 * responses, and exposes typed reads and writes over them through one lazily created shared
 * instance. SetAccountDetails loads the account payload and pulls out the script data and stats
 * sub-tables. It then precomputes bonus tables per character, per mount and for the user rank by
 * summing per-level entries from SWVStoreData game data. Later responses are merged in through
 * UpdateAccountData, UpdateActiveMissions, UpdateActiveBuffs and the social list setters, which
 * raise SWGM events so views can refresh. Run-time totals such as dash lengths and point
 * multipliers combine character, mount, pet and power-up values, and stay cached behind a -1
 * sentinel until ResetTotalGetters clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Most getters tolerate a missing table or key by returning a fallback such as 0, -1, null or a
/// default string. Most setters assume the target table already exists, so SetAccountDetails or
/// InitTestData has to run before any writes.
/// </summary>
public class SWUserData {
	
	#region Vars
	// account details
	private Hashtable htAccountDetails;
	// script data
	private Hashtable htScriptData;
	// stats data
	private Hashtable htStatsData;
	// current character data
	private Hashtable htCurCharData;
	// current mount data
	private Hashtable htCurMountData;
	// user level rank data
	private Hashtable htCurUserData;

	// active power up data
	private Hashtable htPPUData;

	// flight mode bonus data
	private Hashtable htFlightModeBonus;

	// engagement
	public ArrayList listSocialLeaderboard;
	public ArrayList listFakeLeaderboard;
	public ArrayList listGameFriends;
	public Hashtable engagementHeartsData;
	public Hashtable randomFriendProposal;

	// daily rewards data
	private int _calendarDaysClaimed;
	private int _calendarDaysRewarded;

	// active ppus
	private Hashtable _htActivePPUs;

	// missions
	private Hashtable htActiveMissions;
	/// <summary>
	/// Filled by UpdateActiveMissions with the mission short codes the server reports as new. Those
	/// codes flag the matching active missions with isNew, which the mission sort weights above
	/// ordinary missions.
	/// </summary>
	public ArrayList listNewMissions;

	// tutorial progress
	private Hashtable _htTutorialProgress;

	// active buffs
	private Hashtable htActiveBuffs;

	#endregion

	
	#region Singleton
	/// <summary>
	/// The constructor registers itself as the shared instance only when none exists yet, so a
	/// second construction leaves the first instance in place.
	/// </summary>
	private SWUserData() {
		// If (for some reason) SWUserData is instantiated directly, don't add to singleton
		if (_SWUserData == null) {
			_SWUserData = this;
		}
	}

	/// <summary>
	/// Backing field of the singleton; it stays null until shared is first read.
	/// </summary>
	private static SWUserData _SWUserData = null;
	/// <summary>
	/// Creates the instance on first access. The result of new is discarded because the constructor
	/// itself stores the instance in _SWUserData.
	/// </summary>
	public static SWUserData shared {
		get {
			if (_SWUserData == null) {
				new SWUserData();
			}
			return _SWUserData;
		}
	}
	#endregion
	
	
	#region Set Account Details data
	public void SetAccountDetails(Hashtable htAD) {
		if (htAD == null) {
			UnityEngine.Debug.LogError("Error: Set AccountDetails: is null");
			return;
		}

		// These caches point into the previous payload's chars, mounts and rank tables. Clearing
		// them makes curCharData, curMountData and the rank getters rebuild from the new data
		// instead of returning old bonuses.
		htCurCharData = null;
		htCurMountData = null;
		htCurUserData = null;

		htAccountDetails = htAD;
		htAccountDetails.Remove("@class");
		htAccountDetails.Remove("requestId");

		// When the new payload has no stats entry, htStatsData keeps the table from the earlier
		// payload.
		htScriptData = (Hashtable)htAD["scriptData"];
		if (htScriptData != null) {
			if (htScriptData.Contains("stats")) {
				htStatsData = (Hashtable)htScriptData["stats"];
			}
		}

		// When userId is present, htScriptData must also be non-null, because it is read here
		// without a check. abtGrpPrfx defaults to an empty string when absent.
		if (htAD.ContainsKey("userId")) {
			string abGroupPrefix = htScriptData.ContainsKey("abtGrpPrfx") ? SWHelper.SafeStringCast(htScriptData["abtGrpPrfx"]) : string.Empty;
			SWGM.shared.SetUserId(SWHelper.SafeStringCast(htAD["userId"]), abGroupPrefix);
		}

		// The order matters. The character and mount generators rewrite the owned tables in place
		// with summed level bonuses, and GenerateUserData reads UserLevel from the script data
		// loaded above. GenerateCharactersData expects a chars table to exist.
		GenerateCharactersData();
		GenerateMountsData();
		GenerateUserData();
	}
	#endregion

	

	#region A/B Test group number
	/// <summary>
	/// Falls back to group 1 when the script data or abtGrpNr is missing. This matches
	/// ABTestIsGroupOne, which reports true in the same case.
	/// </summary>
	public int ABTestGroupNumber {
		get {
			if (htScriptData != null && htScriptData.Contains("abtGrpNr")) {
				return SWHelper.SafeIntCast(htScriptData["abtGrpNr"]);
			}
			return 1;
		}
	}

	public bool ABTestIsGroupOne {
		get {
			if (htScriptData != null && htScriptData.Contains("abtGrpNr")) {
				return SWHelper.SafeIntCast(htScriptData["abtGrpNr"]) == 1 ? true : false;
			}
			return true;
		}
	}
	#endregion

	/// <summary>
	/// Inserts or replaces a value in the script data. Account details must already be loaded,
	/// because htScriptData is used without a null check.
	/// </summary>
	public void UpdateScriptData(string key, object obj) {
		if (htScriptData.ContainsKey(key)) {
			htScriptData[key] = obj;
		} else {
			htScriptData.Add(key, obj);
		}
	}


	#region Social leaderboard and game friends
	/// <summary>
	/// Copies heart gift timers, keyed by user id, onto the matching leaderboard rows. It uses Add,
	/// so a row that already has timeGiftHeart makes Hashtable.Add throw. A null addData leaves
	/// every row untouched.
	/// </summary>
	public void SetSocialLeaderboardAdditionalHeartTimeData(Hashtable addData) {
		if (listSocialLeaderboard == null) {
			SWDebug.LogError("Social Leaderboard is NULL");
			return;
		}
		foreach (Hashtable htEntry in listSocialLeaderboard) {
			if (addData != null && addData.ContainsKey((string)htEntry["userId"])) {
				htEntry.Add("timeGiftHeart", addData[(string)htEntry["userId"]]);
			}
		}
	}

	/// <summary>
	/// Works like the heart variant but with a timer key chosen by the caller. Rows whose user id
	/// is missing from addData are skipped, and a key that is already present makes Add throw.
	/// </summary>
	public void SetSocialLeaderboardAdditionalTimers(string timerId, Hashtable addData) {
		if (listSocialLeaderboard == null) {
			SWDebug.LogError("Social Leaderboard is NULL");
			return;
		}
		foreach (Hashtable htEntry in listSocialLeaderboard) {
			if (addData != null && addData.ContainsKey((string)htEntry["userId"])) {
				htEntry.Add(timerId, addData[(string)htEntry["userId"]]);
			}
		}
	}

	/// <summary>
	/// Game friend entries are matched on their id key rather than userId, unlike leaderboard rows.
	/// The heart timer is copied with Add, so it must not already be present.
	/// </summary>
	public void SetGameFriendsAdditionalHeartTimeData(Hashtable addData) {
		if (listGameFriends == null) {
			SWDebug.LogError("GameFriends list is NULL");
			return;
		}
		foreach (Hashtable htFriend in listGameFriends) {
			if (addData != null && addData.ContainsKey((string)htFriend["id"])) {
				htFriend.Add("timeGiftHeart", addData[(string)htFriend["id"]]);
			}
		}
	}

	/// <summary>
	/// Timer variant for game friends. MergeSocialLeaderboardWithGameFriendsList later copies
	/// timeGiftHeart, timeGiftGiftBox and timeAskForHearts from friends onto newly created
	/// leaderboard rows, so timers stored here under those keys carry over.
	/// </summary>
	public void SetGameFriendsAdditionalTimerData(string timerId, Hashtable addData) {
		if (listGameFriends == null) {
			SWDebug.LogError("GameFriends list is NULL");
			return;
		}
		foreach (Hashtable htFriend in listGameFriends) {
			if (addData != null && addData.ContainsKey((string)htFriend["id"])) {
				htFriend.Add(timerId, addData[(string)htFriend["id"]]);
			}
		}
	}

	/// <summary>
	/// Builds the social leaderboard so that the player and every game friend appear on it,
	/// creating the list if none exists. Missing rows are created with score 0 as a double. Friends
	/// already on the board keep their score and timers, and only their profilePic is refreshed.
	/// </summary>
	public void MergeSocialLeaderboardWithGameFriendsList() {
		if (listSocialLeaderboard == null) {
			SWDebug.Log("Create Leaderboard List");
			listSocialLeaderboard = new ArrayList();
		}

		// make sure the player is on the board
		Hashtable htOwnEntry = SLB_GetUserData(userId);
		// SLB_GetUserData matches by userId, so the player's own row is found if the server board
		// already includes it. Otherwise a zero-score row named with DisplayName is appended, and
		// DisplayName needs the account details to be loaded.
		if (htOwnEntry == null) {
			Hashtable htNewOwnEntry = new Hashtable();
			htNewOwnEntry.Add("userId", userId);
			htNewOwnEntry.Add("userName", DisplayName);
			htNewOwnEntry.Add("score", 0d);
			listSocialLeaderboard.Add(htNewOwnEntry);
		}

		// Without a friends list, the board holds only the player's row plus whatever rows the
		// server sent.
		if (listGameFriends == null) {
			SWDebug.LogWarning("No GameFriendsList present");
			return;
		}

		foreach (Hashtable htFriend in listGameFriends) {
			Hashtable htEntry = SLB_GetUserData((string)htFriend["id"]);
			if (htEntry == null) {
				htEntry = new Hashtable();
				htEntry.Add("userId", (string)htFriend["id"]);
				htEntry.Add("userName", (string)htFriend["displayName"]);
				htEntry.Add("score", 0d);
				// Timers are copied only onto newly created rows. Existing rows keep the timers
				// already attached by the SetSocialLeaderboard methods.
				if (htFriend.ContainsKey("timeGiftHeart")) {
					htEntry.Add("timeGiftHeart", htFriend["timeGiftHeart"]);
				}
				if (htFriend.ContainsKey("timeGiftGiftBox")) {
					htEntry.Add("timeGiftGiftBox", htFriend["timeGiftGiftBox"]);
				}
				if (htFriend.ContainsKey("timeAskForHearts")) {
					htEntry.Add("timeAskForHearts", htFriend["timeAskForHearts"]);
				}
				listSocialLeaderboard.Add(htEntry);
			}

			// When a friend has a Facebook id, its picture URL is written to both the board row
			// and the friend entry. The Remove before each Add replaces any earlier URL, because
			// Add throws on an existing key.
			if (htFriend.ContainsKey("externalIds")) {
				Hashtable htExternalIds = (Hashtable)htFriend["externalIds"];
				if (htExternalIds.ContainsKey("FB")) {
					if (htEntry.ContainsKey("profilePic")) {
						htEntry.Remove("profilePic");
					}
					htEntry.Add("profilePic", SWHelper.GetFacebookPictureURL((string)htExternalIds["FB"]));
					if (htFriend.ContainsKey("profilePic")) {
						htFriend.Remove("profilePic");
					}
					htFriend.Add("profilePic", SWHelper.GetFacebookPictureURL((string)htExternalIds["FB"]));
				}
			}
		}
	}

	/// <summary>
	/// Appends the fake rows to the given list and re-sorts it by score, highest first.
	/// ArrayList.Sort is not stable, so rows with equal scores may change order.
	/// </summary>
	public void AddFakeBoardToLeaderboard(ArrayList fakeBoard, ArrayList leadeboard) {
		leadeboard.AddRange(fakeBoard);
		leadeboard.Sort(new LeaderboardScoreCompare());
	}

	/// <summary>
	/// Does the same merge against the stored social leaderboard. It logs and returns when that
	/// board has not been created yet.
	/// </summary>
	public void AddFakeBoardToSocialLeaderboard(ArrayList fakeBoard) {
		if (listSocialLeaderboard == null) {
			UnityEngine.Debug.LogError("Social leaderboard is null!!");
			return;
		}
		listSocialLeaderboard.AddRange(fakeBoard);
		listSocialLeaderboard.Sort(new LeaderboardScoreCompare());
	}

	/// <summary>
	/// Linear search of the game friends by their id key. Returns null when the list is missing or
	/// nothing matches; userId must be non-null because Equals is called on it.
	/// </summary>
	public Hashtable GetGameFriendData(string userId) {
		if (listGameFriends != null) {
			foreach (Hashtable htFriend in listGameFriends) {
				if (htFriend.ContainsKey("id") && userId.Equals((string)htFriend["id"])) {
					return htFriend;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the friend whose externalIds.FB equals fbId. Friends without externalIds or without an
	/// FB entry are skipped.
	/// </summary>
	public Hashtable GetGameFriendDataByFacebookId(string fbId) {
		if (listGameFriends != null) {
			foreach (Hashtable htFriend in listGameFriends) {
				if (htFriend.ContainsKey("externalIds") && ((Hashtable)htFriend["externalIds"]).ContainsKey("FB") && fbId.Equals((string)((Hashtable)htFriend["externalIds"])["FB"])) {
					return htFriend;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Matches on a userId key read through SafeStringCast, which is a different key from the id
	/// used by GetGameFriendData.
	/// </summary>
	public Hashtable GetGameFriendDataByUserId(string tUserId) {
		if (listGameFriends != null) {
			foreach (Hashtable htFriend in listGameFriends) {
				if (htFriend.ContainsKey("userId") && tUserId.Equals(SWHelper.SafeStringCast(htFriend["userId"]))) {
					return htFriend;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Matches the referralCode stored inside a friend's scriptData using a case-sensitive
	/// comparison, whereas the player's own referralCode property returns an upper-cased value.
	/// </summary>
	public Hashtable GetGameFriendDataByReferralCode(string refCode) {
		if (listGameFriends != null) {
			foreach (Hashtable htFriend in listGameFriends) {
				if (htFriend.ContainsKey("scriptData") && ((Hashtable)htFriend["scriptData"]).ContainsKey("referralCode") && refCode.Equals((string)((Hashtable)htFriend["scriptData"])["referralCode"])) {
					return htFriend;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Writes timeGiftHeart, stored as a double like the other timer values in this region, on
	/// every leaderboard row for userId. listSocialLeaderboard must be set, because it is
	/// enumerated without a null check.
	/// </summary>
	public void SetRemainingTimeHearts(string userId, int timeRemaining) {
		foreach (Hashtable htEntry in listSocialLeaderboard) {
			if (htEntry.ContainsKey("userId") && htEntry["userId"].Equals(userId)) {
				if (htEntry.ContainsKey("timeGiftHeart")) {
					htEntry["timeGiftHeart"] = (double)timeRemaining;
				} else {
					htEntry.Add("timeGiftHeart", (double)timeRemaining);
				}
			}
		}
	}

	/// <summary>
	/// Updates one timer on both the leaderboard row and the game friend entry for userId. A value
	/// of zero or less removes an existing timer, but an absent timer key is added with the given
	/// value whatever its sign. Example: passing 0 for a row holding 3600 removes the key.
	/// </summary>
	public void SetRemainingTimer(string userId, string timerId, int timeRemaining) {
		foreach (Hashtable htEntry in listSocialLeaderboard) {
			if (htEntry.ContainsKey("userId") && htEntry["userId"].Equals(userId)) {
				if (htEntry.ContainsKey(timerId)) {
					if (timeRemaining <= 0) {
						htEntry.Remove(timerId);
					} else {
						htEntry[timerId] = (double)timeRemaining;
					}
				} else {
					htEntry.Add(timerId, (double)timeRemaining);
				}
			}
		}

		Hashtable htFriend = GetGameFriendData(userId);
		if (htFriend != null) {
			if (htFriend.ContainsKey(timerId)) {
				if (timeRemaining <= 0) {
					htFriend.Remove(timerId);
				} else {
					htFriend[timerId] = (double)timeRemaining;
				}
			} else {
				htFriend.Add(timerId, (double)timeRemaining);
			}
		}
	}

	/// <summary>
	/// Returns the first row whose userId matches, or null. Rows without a userId key are skipped,
	/// and the cast requires the stored id to be a string.
	/// </summary>
	private Hashtable SLB_GetUserData(string userId) {
		foreach (Hashtable htEntry in listSocialLeaderboard) {
			if (htEntry.ContainsKey("userId") && ((string)htEntry["userId"]).Equals(userId)) {
				return htEntry;
			}
		}
		return null;
	}
	#endregion


	#region Test data
	/// <summary>
	/// Builds a minimal offline account: three currencies stored as strings, one character and one
	/// mount at level 1, two pets and an empty stats table. The cached current character and mount
	/// point at the same objects stored under chars and mounts. The generators below rewrite those
	/// objects in place, so the caches stay valid. No user rank table is generated here.
	/// </summary>
	public void InitTestData() {
		htAccountDetails = new Hashtable();
		htScriptData = new Hashtable();

		htAccountDetails.Add("currency1", "2000");
		htAccountDetails.Add("currency2", "118");
		htAccountDetails.Add("currency3", "20");
		htAccountDetails.Add("displayName", "Mr. Debug");

		Hashtable htChar = new Hashtable();
		htChar.Add("level", 1d);
		htChar.Add("shortCode", "CHAR01");
		Hashtable htChars = new Hashtable();
		htChars.Add("CHAR01", htChar);
		htScriptData.Add("chars", htChars);
		htScriptData.Add("curChar", "CHAR01");
		htCurCharData = htChar;

		htStatsData = new Hashtable();
		htScriptData.Add("stats", htStatsData);

		Hashtable htMount = new Hashtable();
		htMount.Add("level", 1d);
		htMount.Add("shortCode", "MOUNT01");
		htCurMountData = htMount;
		Hashtable htMounts = new Hashtable();
		htMounts.Add("MOUNT01", htMount);
		htScriptData.Add("mounts", htMounts);
		htScriptData.Add("curMount", "MOUNT01");

		Hashtable htPets = new Hashtable();
		htScriptData.Add("pets", htPets);
		Hashtable htPet1 = new Hashtable();
		htPet1.Add("shortCode", "PET01");
		htPets.Add("PET01", htPet1);
		Hashtable htPet2 = new Hashtable();
		htPet2.Add("shortCode", "PET02");
		htPets.Add("PET02", htPet2);

		GenerateCharactersData();
		GenerateMountsData();
	}
	#endregion


	#region Currencies
	/// <summary>
	/// Currencies may be held as strings, from the server or InitTestData, or as longs after a
	/// write, so the getter parses the ToString output. Example: "2000" yields 2000, while an
	/// unparsable value is logged and reads as 0.
	/// </summary>
	public long Coins {
		get {
			if (htAccountDetails != null) {
				long coins = 0;
				if (htAccountDetails.ContainsKey("currency1")) {
					if (long.TryParse(htAccountDetails["currency1"].ToString(), out coins)) {
						return coins;
					}
					SWDebug.Log("Couldn't parse currency1");
				}
			} else {
				UnityEngine.Debug.LogError("currency1 not found!");
			}
			return 0;
		}
		// Stores a boxed long in place of the original value. Account details must already exist.
		set {
			htAccountDetails["currency1"] = value;
		}
	}

	/// <summary>
	/// Uses the same parsing scheme as Coins, applied to currency2.
	/// </summary>
	public long Skulls {
		get {
			if (htAccountDetails != null) {
				long skulls = 0;
				if (htAccountDetails.ContainsKey("currency2")) {
					if (long.TryParse(htAccountDetails["currency2"].ToString(), out skulls)) {
						return skulls;
					}
					SWDebug.Log("Couldn't parse currency2");
				} else {
					UnityEngine.Debug.LogError("currency2 not found!");
				}
			}
			return 0;
		}
		set {
			htAccountDetails["currency2"] = value;
		}
	}

	public long Hearts {
		get {
			if (htAccountDetails != null) {
				long hearts = 0;
				if (htAccountDetails.ContainsKey("currency3")) {
					if (long.TryParse(htAccountDetails["currency3"].ToString(), out hearts)) {
						return hearts;
					}
					SWDebug.Log("Couldn't parse currency3");
				} else {
					UnityEngine.Debug.LogError("currency3 not found!");
				}
			}
			return 0;
		}
		set {
			htAccountDetails["currency3"] = value;
		}
	}

	/// <summary>
	/// Fusion gem counts live in the virtualGoods table under fixed short codes. The getter returns
	/// 0 when that table or the entry is missing, but htAccountDetails itself must be set.
	/// </summary>
	public int RareFusionGems {
		get {
			Hashtable htVirtualGoods = (Hashtable)htAccountDetails["virtualGoods"];
			if (htVirtualGoods != null) {
				return htVirtualGoods.Contains("FGRARE") ? SWHelper.SafeIntCast(htVirtualGoods["FGRARE"]) : 0;
			}
			return 0;
		}
		// The setter needs virtualGoods to exist already; UpdateVirtualItem is the path that
		// creates that table when it is missing.
		set {
			Hashtable htVirtualGoods = (Hashtable)htAccountDetails["virtualGoods"];
			if (htVirtualGoods.Contains("FGRARE")) {
				htVirtualGoods["FGRARE"] = value;
			} else {
				htVirtualGoods.Add("FGRARE", value);
			}
		}
	}

	public int VeryRareFusionGems {
		get {
			Hashtable htVirtualGoods = (Hashtable)htAccountDetails["virtualGoods"];
			if (htVirtualGoods != null) {
				return htVirtualGoods.Contains("FGVERYRARE") ? SWHelper.SafeIntCast(htVirtualGoods["FGVERYRARE"]) : 0;
			}
			return 0;
		}
		set {
			Hashtable htVirtualGoods = (Hashtable)htAccountDetails["virtualGoods"];
			if (htVirtualGoods.Contains("FGVERYRARE")) {
				htVirtualGoods["FGVERYRARE"] = value;
			} else {
				htVirtualGoods.Add("FGVERYRARE", value);
			}
		}
	}

	public int EpicFusionGems {
		get {
			Hashtable htVirtualGoods = (Hashtable)htAccountDetails["virtualGoods"];
			if (htVirtualGoods != null) {
				return htVirtualGoods.Contains("FGEPIC") ? SWHelper.SafeIntCast(htVirtualGoods["FGEPIC"]) : 0;
			}
			return 0;
		}
		set {
			Hashtable htVirtualGoods = (Hashtable)htAccountDetails["virtualGoods"];
			if (htVirtualGoods.Contains("FGEPIC")) {
				htVirtualGoods["FGEPIC"] = value;
			} else {
				htVirtualGoods.Add("FGEPIC", value);
			}
		}
	}
	#endregion

	
	#region friends
	/// <summary>
	/// Friend point counters are read from the script data with 0 as the fallback. The setters
	/// store a boxed int and need htScriptData to exist.
	/// </summary>
	public int currentFriendPoints {
		get {
			if(htScriptData != null) {
				if(htScriptData.Contains("cfrps")) {
					return SWHelper.SafeIntCast(htScriptData["cfrps"]);
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			if (htScriptData.Contains("cfrps")) {
				htScriptData["cfrps"] = value;
			} else {
				htScriptData.Add("cfrps", value);
			}
		}
	}

	public int totalFriendPoints {
		get {
			if(htScriptData != null) {
				if(htScriptData.Contains("tfrps")) {
					return SWHelper.SafeIntCast(htScriptData["tfrps"]);
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			if (htScriptData.Contains("tfrps")) {
				htScriptData["tfrps"] = value;
			} else {
				htScriptData.Add("tfrps", value);
			}
		}
	}

	public int dailyFriendPoints {
		get {
			if(htScriptData != null) {
				if(htScriptData.Contains("dfrps")) {
					return SWHelper.SafeIntCast(htScriptData["dfrps"]);
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			if (htScriptData.Contains("dfrps")) {
				htScriptData["dfrps"] = value;
			} else {
				htScriptData.Add("dfrps", value);
			}
		}
	}

	public int friendsInvited {
		get {
			if(htScriptData != null) {
				if(htScriptData.Contains("fips")) {
					return SWHelper.SafeIntCast(htScriptData["fips"]);
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			if (htScriptData.Contains("fips")) {
				htScriptData["fips"] = value;
			} else {
				htScriptData.Add("fips", value);
			}
		}
	}

	/// <summary>
	/// Counts the Facebook ids in the FBInvites table, so each invited id counts once regardless of
	/// the value stored for it.
	/// </summary>
	public int friendsInvitesSent {
		get {
			if(htScriptData != null) {
				if(htScriptData.Contains("FBInvites")) {
					return ((Hashtable)htScriptData["FBInvites"]).Keys.Count;
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		}
	}

	/// <summary>
	/// Returns a fresh list of the FBInvites keys, so callers can change it without touching the
	/// stored table. The list is empty when nothing is recorded.
	/// </summary>
	public ArrayList friendsInvitedFacebookIdsList {
		get {
			if(htScriptData != null && htScriptData.Contains("FBInvites")) {
				return new ArrayList( ((Hashtable)htScriptData["FBInvites"]).Keys );
			} else {
				return new ArrayList();
			}
		}
	}
	#endregion

	#region rewarded bonuses
	/// <summary>
	/// The rewarded bonuses are plain counters added on top of the computed totals in
	/// GetTotalGoldBonus and GetTotalScoreBonus.
	/// </summary>
	public int rewardedGoldBonus {
		get {
			if (htScriptData != null) {
				if (htScriptData.Contains("rewardedGoldBonus")) {
					return SWHelper.SafeIntCast(htScriptData["rewardedGoldBonus"]);
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			if (htScriptData.Contains("rewardedGoldBonus")) {
				htScriptData["rewardedGoldBonus"] = value;
			} else {
				htScriptData.Add("rewardedGoldBonus", value);
			}
		}
	}

	public int rewardedScoreBonus {
		get {
			if (htScriptData != null) {
				if (htScriptData.Contains("rewardedScoreBonus")) {
					return SWHelper.SafeIntCast(htScriptData["rewardedScoreBonus"]);
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			if (htScriptData.Contains("rewardedScoreBonus")) {
				htScriptData["rewardedScoreBonus"] = value;
			} else {
				htScriptData.Add("rewardedScoreBonus", value);
			}
		}
	}
	#endregion

	/// <summary>
	/// Returns the player's own code upper-cased, or "-" as a display placeholder when none is
	/// stored.
	/// </summary>
	public string referralCode {
		get {
			if (htScriptData != null && htScriptData.Contains("referralCode")) {
				return SWHelper.SafeStringCast(htScriptData["referralCode"]).ToUpper();
			} else {
				return "-";
			}
		}
	}

	/// <summary>
	/// Any non-empty stored value counts as submitted. The setter writes the marker string "set"
	/// for true and removes the key for false, so a false write reads back as false.
	/// </summary>
	public bool hasSubmittedFriendsReferralCode {
		get {
			if (htScriptData != null && htScriptData.Contains("sfrefCode")) {
				return !String.IsNullOrEmpty(SWHelper.SafeStringCast(htScriptData["sfrefCode"]));
			} else {
				return false;
			}
		}
		set {
			if(value) {
				if (htScriptData.Contains("sfrefCode")) {
					htScriptData["sfrefCode"] = "set";
				} else {
					htScriptData.Add("sfrefCode", "set");
				}
			} else {
				if (htScriptData.ContainsKey("sfrefCode")) {
					htScriptData.Remove("sfrefCode");
				}
			}
		}
	}

	#region timers
	/// <summary>
	/// -1 means there is no heart timer. Setting a negative value removes tRNH, so writing -5 reads
	/// back as -1; non-negative values are stored as ints.
	/// </summary>
	public int RemainingTimeToNextHeart {
		get {
			if (htScriptData != null) {
				if (htScriptData.Contains("tRNH")) {
					return SWHelper.SafeIntCast(htScriptData["tRNH"]);
				} else {
					return -1;
				}
			} else {
				return -1;
			}
		}
		set {
			if(value < 0) {
				if(htScriptData.ContainsKey("tRNH")) {
					htScriptData.Remove("tRNH");
				}
			} else {
				if (htScriptData.ContainsKey("tRNH")) {
					htScriptData["tRNH"] = value;
				} else {
					htScriptData.Add("tRNH", value);
				}
			}
		}
	}

	/// <summary>
	/// Read-only timer that returns -1 when the script data or tRSLB is absent.
	/// </summary>
	public int RemainingTimeSocialLeaderboard {
		get {
			if (htScriptData != null) {
				if (htScriptData.Contains("tRSLB")) {
					return SWHelper.SafeIntCast(htScriptData["tRSLB"]);
				} else {
					return -1;
				}
			} else {
				return -1;
			}
		}
	}

	/// <summary>
	/// The stored value must be a string, because it is cast directly; null when the key is absent.
	/// </summary>
	public string CurrentSocialLeaderboardShortCode {
		get {
			if (htScriptData != null) {
				if (htScriptData.Contains("curSLB")) {
					return (string)htScriptData["curSLB"];
				} else {
					return null;
				}
			} else {
				return null;
			}
		}
	}

	public string FinishedSocialLeaderboardShortCode {
		get {
			if (htScriptData != null) {
				if (htScriptData.Contains("finishedSLB")) {
					return (string)htScriptData["finishedSLB"];
				} else {
					return null;
				}
			} else {
				return null;
			}
		}
		// The setter inserts or replaces the value, including null, and needs htScriptData to
		// exist.
		set {
			if (htScriptData.Contains("finishedSLB")) {
				htScriptData["finishedSLB"] = value;
			} else {
				htScriptData.Add("finishedSLB", value);
			}
		}
	}
	#endregion

	#region ScriptData getters and setters
	/// <summary>
	/// UserLevel decides how many rank levels GenerateUserData sums and which localized rank title
	/// is shown. Writing it does not regenerate the rank bonuses.
	/// </summary>
	public int UserLevel {
		get {
			if (htScriptData != null) {
				if (htScriptData.Contains("ulvl")) {
					return SWHelper.SafeIntCast(htScriptData["ulvl"]);
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			if (htScriptData.ContainsKey("ulvl")) {
				htScriptData["ulvl"] = value;
			} else {
				htScriptData.Add("ulvl", value);
			}
		}
	}

	/// <summary>
	/// -1 signals an unknown threshold, unlike Experience and UserLevel, which fall back to 0.
	/// </summary>
	public int ExperienceForNextLevel {
		get {
			if (htScriptData != null) {
				if (htScriptData.Contains("nextExp")) {
					return SWHelper.SafeIntCast(htScriptData["nextExp"]);
				} else {
					return -1;
				}
			} else {
				return -1;
			}
		}
		set {
			if (htScriptData.ContainsKey("nextExp")) {
				htScriptData["nextExp"] = value;
			} else {
				htScriptData.Add("nextExp", value);
			}
		}
	}

	public int ExperienceForLastLevel {
		get {
			if (htScriptData != null) {
				if (htScriptData.Contains("lastExp")) {
					return SWHelper.SafeIntCast(htScriptData["lastExp"]);
				} else {
					return -1;
				}
			} else {
				return -1;
			}
		}
		set {
			if (htScriptData.ContainsKey("lastExp")) {
				htScriptData["lastExp"] = value;
			} else {
				htScriptData.Add("lastExp", value);
			}
		}
	}

	public int Experience {
		get {
			if (htScriptData != null) {
				if (htScriptData.Contains("exp")) {
					return SWHelper.SafeIntCast(htScriptData["exp"]);
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			if (htScriptData.ContainsKey("exp")) {
				htScriptData["exp"] = value;
			} else {
				htScriptData.Add("exp", value);
			}
		}
	}
	#endregion

	#region User Stats getters and setters
	/// <summary>
	/// Stats come from the stats sub-table chosen in SetAccountDetails or replaced in
	/// UpdateAccountData. Missing entries read as 0 with a log line, and the setters need
	/// htStatsData to exist.
	/// </summary>
	public long Highscore {
		get {
			if (htStatsData != null) {
				if (htStatsData.ContainsKey("highscore")) {
					SWDebug.Log("TypeScore:" + htStatsData["highscore"].GetType());
					return SWHelper.SafeLongCast(htStatsData["highscore"]);
				} else {
					SWDebug.Log("Couldn't parse highscore");
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			htStatsData["highscore"] = value;
		}
	}

	public long SocialHighscore {
		get {
			if (htStatsData != null) {
				if (htStatsData.ContainsKey("curSLBHighscore")) {
					return SWHelper.SafeLongCast(htStatsData["curSLBHighscore"]);
				} else {
					SWDebug.Log("Couldn't parse curSLBHighscore");
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			htStatsData["curSLBHighscore"] = value;
		}
	}

	public long Distance {
		get {
			if (htStatsData != null) {
				if (htStatsData.ContainsKey("distance")) {
					SWDebug.Log("TypeScore:" + htStatsData["distance"].GetType());
					return SWHelper.SafeLongCast(htStatsData["distance"]);
				} else {
					SWDebug.Log("Couldn't parse distance");
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			htStatsData["distance"] = value;
		}
	}

	public long TotalDistance {
		get {
			if (htStatsData != null) {
				if (htStatsData.ContainsKey("totalDistance")) {
					return SWHelper.SafeLongCast(htStatsData["totalDistance"]);
				} else {
					SWDebug.Log("Couldn't parse totalDistance");
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			htStatsData["totalDistance"] = value;
		}
	}

	/// <summary>
	/// Falls back to TotalDistance when worldDistance is missing, so both read the same value until
	/// the server sends a separate one.
	/// </summary>
	public long WorldDistance {
		get {
			if (htStatsData != null) {
				if (htStatsData.ContainsKey("worldDistance")) {
					return SWHelper.SafeLongCast(htStatsData["worldDistance"]);
				} else {
					SWDebug.Log("Couldn't parse worldDistance, trying totalDistance");
					return TotalDistance;
				}
			} else {
				return 0;
			}
		}
		set {
			htStatsData["worldDistance"] = value;
		}
	}

	public long PlayedGames {
		get {
			if (htStatsData != null) {
				if (htStatsData.ContainsKey("gamesPlayed")) {
					SWDebug.Log("TypeScore:" + htStatsData["gamesPlayed"].GetType());
					return SWHelper.SafeLongCast(htStatsData["gamesPlayed"]);
				} else {
					SWDebug.Log("Couldn't parse games played");
					return 0;
				}
			} else {
				return 0;
			}
		}
		set {
			htStatsData["gamesPlayed"] = value;
		}
	}
	#endregion
	
	#region Account details getters and setters
	/// <summary>
	/// Falls back to the localized "Guest" text when no display name is stored. Both accessors use
	/// htAccountDetails without a null check.
	/// </summary>
	public string DisplayName {
		get {
			if (htAccountDetails.ContainsKey("displayName")) {
				return (string)htAccountDetails["displayName"];
			} else {
				return SWHelper.GetLocalizedString("Guest");
			}
		}
		set {
			if (htAccountDetails.ContainsKey("displayName")) {
				htAccountDetails["displayName"] = value;
			} else {
				htAccountDetails.Add("displayName", value);
			}
		}
	}

	/// <summary>
	/// Returns an empty string when no account is loaded. MergeSocialLeaderboardWithGameFriendsList
	/// uses this value to find the player's own row.
	/// </summary>
	public string userId {
		get {
			if (htAccountDetails != null && htAccountDetails.ContainsKey("userId")) {
				return (string)htAccountDetails["userId"];
			} else {
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Returns "UNKNOWN" when absent. Before the script data is loaded, the setter only logs an
	/// error.
	/// </summary>
	public string CountryCode {
		get {
			if (htScriptData != null && htScriptData.ContainsKey("country")) {
				return (string)htScriptData["country"];
			} else {
				return "UNKNOWN";
			}
		}
		set {
			if (htScriptData != null) {
				if (htScriptData.ContainsKey("country")) {
					htScriptData["country"] = value;
				} else {
					htScriptData.Add("country", value);
				}
			} else {
				UnityEngine.Debug.LogError("htScriptData is null!");
			}
		}
	}
	
	/// <summary>
	/// The stored value must be a bool, because it is unboxed directly.
	/// </summary>
	public bool hasSubscribedToNewsletter { 
		get {
			if(htScriptData != null) {
				if(htScriptData.Contains("fSubscribed")) {
					return (bool)htScriptData["fSubscribed"];
				} else {
					return false;
				}	
			} else {
				return false;
			}
		}
		set {
			if (htScriptData.Contains("fSubscribed")) {
				htScriptData["fSubscribed"] = value;
			} else {
				htScriptData.Add("fSubscribed", value);
			}
		}	
	}

	/// <summary>
	/// The getter reads the flag through SafeIntCast and reports true for anything above 0.
	/// </summary>
	public bool hasLikedFacebook { 
		get {
			if(htScriptData != null) {
				if(htScriptData.Contains("fLikedFacebook")) {
					return SWHelper.SafeIntCast(htScriptData["fLikedFacebook"]) > 0 ? true : false;
				} else {
					return false;
				}	
			} else {
				return false;
			}
		}
		set {
			if (htScriptData.Contains("fLikedFacebook")) {
				htScriptData["fLikedFacebook"] = value;
			} else {
				htScriptData.Add("fLikedFacebook", value);
			}
		}	
	}
	#endregion

	#region Facebook properties
	/// <summary>
	/// Prefers the FBID stored in the script data and falls back to the FB entry under the
	/// account's externalIds. Returns null when neither exists; the fallback needs htAccountDetails
	/// to be set.
	/// </summary>
	public string FacebookProfileImageUrl {
		get {
			if (htScriptData != null && htScriptData.Contains("FBID")) {
				return SWHelper.GetFacebookPictureURL(SWHelper.SafeStringCast(htScriptData["FBID"]));
			}

			if (htAccountDetails.ContainsKey("externalIds")) {
				Hashtable htExternalIds = (Hashtable)htAccountDetails["externalIds"];
				if (htExternalIds.ContainsKey("FB")) {
					return SWHelper.GetFacebookPictureURL((string)htExternalIds["FB"]);
				}
			}

			return null;	
		}
	}

	/// <summary>
	/// Checks the same two sources as FacebookProfileImageUrl, in the same order.
	/// </summary>
	public bool HasRegisteredFacebookWithGameSparks {
		get {
			if (htScriptData != null && htScriptData.Contains("FBID"))
				return true;

			if (htAccountDetails.ContainsKey("externalIds")) {
				Hashtable htExternalIds = (Hashtable)htAccountDetails["externalIds"];
				if (htExternalIds.ContainsKey("FB")) {
					return true;
				}
			}

			return false;
		}
	}
	#endregion

	#region Game Center properties
	/// <summary>
	/// Game Center check that follows the same two-source pattern, using GCID and the GC external
	/// id.
	/// </summary>
	public bool HasRegisteredGameCenterWithGameSparks {
		get {
			if (htScriptData != null && htScriptData.Contains("GCID"))
				return true;
			
			if (htAccountDetails.ContainsKey("externalIds")) {
				Hashtable htExternalIds = (Hashtable)htAccountDetails["externalIds"];
				if (htExternalIds.ContainsKey("GC")) {
					return true;
				}
			}
			
			return false;
		}
	}
	#endregion


	#region Daily Rewards
	/// <summary>
	/// Kept only in memory in these fields, not in the account tables.
	/// </summary>
	public int CalendarDaysClaimed {
		get {
			return _calendarDaysClaimed;
		}
		set {
			_calendarDaysClaimed = value;
		}
	}

	public int CalendarDaysRewarded {
		get {
			return _calendarDaysRewarded;
		}
		set {
			_calendarDaysRewarded = value;
		}
	}
	#endregion


	#region Strategy map stuff
	/// <summary>
	/// Returns 1 while the daily mission is missing or unfinished, and 0 once its finished flag is
	/// true. It reads through shared, which is this same object for the singleton.
	/// </summary>
	public int CountActiveDailyMissions {
		get {
			Hashtable htDailyMission = shared.GetCurrentDailyMission();
			// if the user didn't finish the daily mission yet, then there's one work to do
			if (htDailyMission != null && htDailyMission.ContainsKey("finished") && (bool)htDailyMission["finished"]) {
				return 0;
			} else {
				return 1;
			}
		}
	}

	/// <summary>
	/// Counts the entries in SWGM's map data that are enabled and whose action is claimable.
	/// Entries lacking either key are skipped, but every value must be a Hashtable.
	/// </summary>
	public int CountActiveMapObjects {
		get {
			int countToReturn = 0;

			Hashtable htMapDataDefault = SWGM.shared.mapData;
			foreach (string k in htMapDataDefault.Keys) {
				Hashtable htMapDataSet = (Hashtable)htMapDataDefault[k];
				if (htMapDataSet.ContainsKey("enabled") && (bool)htMapDataSet["enabled"] && htMapDataSet.ContainsKey("action")) {
					Hashtable htMapAction = (Hashtable)htMapDataSet["action"];
					if (htMapAction.ContainsKey("claimable") && (bool)htMapAction["claimable"]) {
						countToReturn++;
					}
				}
			}

			return countToReturn;
		}
	}

	/// <summary>
	/// Sums the counter values of the active events, or returns 0 when SWGM reports no list.
	/// </summary>
	public int CountActiveEventCounter {
		get {
			int countToReturn = 0;

			ArrayList listActiveEvents = SWGM.shared.GetActiveEvents();
			if (listActiveEvents == null) {
				return 0;
			}
			foreach (Hashtable htActiveEvent in listActiveEvents) {
				if (htActiveEvent.ContainsKey("counter")) {
					countToReturn += SWHelper.SafeIntCast(htActiveEvent["counter"]);
				}
			}

			return countToReturn;
		}
	}
	#endregion
	
	
	#region Characeters
	/// <summary>
	/// Reads curChar directly, so htScriptData and a chars table must exist.
	/// </summary>
	public int GetCharacterLevel() {
		string charShortCode = (string)htScriptData["curChar"];
		return GetCharacterLevel(charShortCode);
	}
	/// <summary>
	/// Returns 0 for a character that is not in the owned chars table.
	/// </summary>
	public int GetCharacterLevel(string charShortCode) {
		Hashtable htChars = (Hashtable)htScriptData["chars"];
		Hashtable curCharData = (Hashtable)htChars[charShortCode];
		if (curCharData != null) {
			return SWHelper.SafeIntCast(curCharData["level"]);
		} else {
			return 0;
		}
	}
	/// <summary>
	/// Writes the level as a double, the same type GenerateCharacterData stores, and requires the
	/// character to be owned. The summed bonus values change only when GenerateCharacterData runs.
	/// </summary>
	public void SetCharacterLevel(string shortCode, int level) {
		Hashtable htChars = (Hashtable)htScriptData["chars"];
		Hashtable curCharData = (Hashtable)htChars[shortCode];
		curCharData["level"] = ((double)level);
	}

	/// <summary>
	/// The cost multiplier is 1 when no character is selected or the level-up data has no costmulti
	/// for it.
	/// </summary>
	public float GetCharacterLevelUpCostMulti() {
		string shortCode = GetCurrentCharacterShortCode();
		if (shortCode != null) {
			return GetCharacterLevelUpCostMulti(shortCode);
		} else {
			return 1f;
		}
	}
	/// <summary>
	/// The level-up characters table is looked up by short code here, whereas GenerateCharacterData
	/// and the power-up counters look it up by level keys such as l3.
	/// </summary>
	public float GetCharacterLevelUpCostMulti(string shortCode) {
		Hashtable htLevelUpChars = SWVStoreData.shared.GetGameDataLevelUpCharacters();
		if (htLevelUpChars.Contains(shortCode)) {
			Hashtable htLevelUpChar = (Hashtable)htLevelUpChars[shortCode];
			if (htLevelUpChar.Contains("costmulti")) {
				return SWHelper.SafeFloatCast(htLevelUpChar["costmulti"]);
			}
		}
		return 1f;
	}

	public string GetCharacterPrefabPath() {
		string charShortCode = (string)htScriptData["curChar"];
		return GetCharacterPrefabPath(charShortCode);
	}
	/// <summary>
	/// Returns null when the store has no data for the code.
	/// </summary>
	public string GetCharacterPrefabPath(string shortCode) {
		Hashtable ht = SWVStoreData.shared.GetCharacterData(shortCode);
		if (ht != null) {
			return (string)ht["pfbpath"];
		}
		
		return null;
	}
	
	public string GetCharacterPreview() {
		if (htScriptData.Contains("curChar")) {
			string charShortCode = (string)htScriptData["curChar"];
			return GetCharacterPreview(charShortCode);
		} else {
			return null;
		}
	}
	/// <summary>
	/// An empty code, or the literal string "null" used throughout as the no-selection marker,
	/// yields null. Otherwise the store data must exist, because it is indexed without a check.
	/// </summary>
	public string GetCharacterPreview(string charShortCode) {
		if (charShortCode.Length == 0 || charShortCode.Equals("null")) {
			return null;	
		}
		
		Hashtable ht = SWVStoreData.shared.GetCharacterData(charShortCode);
		return (string)ht["prvname"];
	}

	public string GetCharacterIconName(string charShortCode) {
		if (charShortCode.Length == 0 || charShortCode.Equals("null")) {
			return null;	
		}
		
		Hashtable ht = SWVStoreData.shared.GetCharacterData(charShortCode);
		return (string)ht["icon"];
	}
	
	/// <summary>
	/// Uses the base skin lvl00 when no character is selected.
	/// </summary>
	public string GetCharacterAnimationSkin() {
		string shortCode = GetCurrentCharacterShortCode();
		if (shortCode != null) {
			return GetCharacterAnimationSkin(shortCode);
		} else {
			return "lvl00";
		}
	}

	/// <summary>
	/// Skin tiers change at levels 5, 10 and 15. Example: level 12 gives lvl10 and level 4 gives
	/// lvl00.
	/// </summary>
	public string GetCharacterAnimationSkin(string shortCode) {
		int lvl = GetCharacterLevel(shortCode);
		if (lvl >= 15) {
			return "lvl15";
		} else if (lvl >= 10) {
			return "lvl10";
		} else if (lvl >= 5) {
			return "lvl05";
		} else {
			return "lvl00";
		}
	}

	/// <summary>
	/// Uses the same tiers as GetCharacterAnimationSkin, but for a level passed in rather than a
	/// stored one.
	/// </summary>
	public string GetCharacterSkinIdForLevel(int level) {
		if (level >= 15) {
			return "lvl15";
		} else if (level >= 10) {
			return "lvl10";
		} else if (level >= 5) {
			return "lvl05";
		} else {
			return "lvl00";
		}
	}

	public string GetCharacterAssetBundlePath(string shortCode) {
		if (shortCode.Length == 0 || shortCode.Equals("null")) {
			return null;	
		}
		
		Hashtable ht = SWVStoreData.shared.GetCharacterData(shortCode);
		string s = (string)ht["abundle"];
		if (s != null) {
			return "file://" + ResourcesDownloadManager.downloadPath + "/" + s + ResourcesDownloadManager.assetBundleExtension;
		}
		return null;
	}

	/// <summary>
	/// pfname2 takes priority over pfname when both are present.
	/// </summary>
	public string GetCharacterPrefabNameInAssetBundle(string shortCode) {
		if (shortCode.Length == 0 || shortCode.Equals("null")) {
			return null;	
		}
		
		Hashtable ht = SWVStoreData.shared.GetCharacterData(shortCode);
		if (ht.ContainsKey("pfname2")) {
			return (string)ht["pfname2"];
		} else if (ht.ContainsKey("pfname")) {
			return (string)ht["pfname"];
		} else {
			SWDebug.Log("There's no 'pfname'");
			return null;
		}
	}
	#endregion
	
	
	#region Mounts
	/// <summary>
	/// -1 means no mount value is stored at all. The overload also returns -1 for the "null" marker
	/// and 0 for an unowned mount or a missing mounts table, so callers can tell having no mount
	/// apart from level 0.
	/// </summary>
	public int GetMountLevel() {
		if (htScriptData.Contains("curMount")) {
			string mountShortCode = (string)htScriptData["curMount"];
			return GetMountLevel(mountShortCode);
		} else {
			return -1;
		}
	}
	public int GetMountLevel(string mountShortCode) {
		if (mountShortCode.Length == 0 || mountShortCode.Equals("null")) {
			return -1;
		}
		
		Hashtable htMounts = (Hashtable)htScriptData["mounts"];
		if (htMounts == null) {
			return 0;
		}

		Hashtable curMountData = (Hashtable)htMounts[mountShortCode];
		if (curMountData != null) {
			return SWHelper.SafeIntCast(curMountData["level"]);
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Follows the same default-to-1 rule as the character multiplier.
	/// </summary>
	public float GetMountLevelUpCostMulti() {
		string shortCode = GetCurrentMountShortCode();
		if (shortCode != null) {
			return GetMountLevelUpCostMulti(shortCode);
		} else {
			return 1f;
		}
	}
	public float GetMountLevelUpCostMulti(string shortCode) {
		Hashtable htLevelUpMounts = SWVStoreData.shared.GetGameDataLevelUpMounts();
		if (htLevelUpMounts.Contains(shortCode)) {
			Hashtable htLevelUpMount = (Hashtable)htLevelUpMounts[shortCode];
			if (htLevelUpMount.Contains("costmulti")) {
				return SWHelper.SafeFloatCast(htLevelUpMount["costmulti"]);
			}
		}
		return 1f;
	}

	public string GetMountAnimationSuffix() {
		string shortCode = GetCurrentMountShortCode();
		if (shortCode != null) {
			return GetMountAnimationSuffix(shortCode);
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// Suffix tiers change at levels 5, 10 and 15; below 5, or with no mount, the suffix is empty.
	/// Example: level 7 gives "_5".
	/// </summary>
	public string GetMountAnimationSuffix(string shortCode) {
		int lvl = GetMountLevel(shortCode);
		if (lvl >= 15) {
			return "_15";
		} else if (lvl >= 10) {
			return "_10";
		} else if (lvl >= 5) {
			return "_5";
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// Editor preview variant that reads MountVisualLevel from a _TestSetup in the scene and maps
	/// 2, 3 and 4 to the three tiers. Any other value, or no mount, gives the empty suffix.
	/// </summary>
	public string GetMountAnimationSuffixEditor() {
		_TestSetup ts = GameObject.FindObjectOfType<_TestSetup>();
		if (ts != null && ts.Mount != null) {
			if (ts.MountVisualLevel == 2) {
				return "_5";
			}
			if (ts.MountVisualLevel == 3) {
				return "_10";
			}
			if (ts.MountVisualLevel == 4) {
				return "_15";
			}
			return string.Empty;
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// Skin counterpart of the editor suffix, with "default" as the base skin name.
	/// </summary>
	public string GetMountAnimationSkinEditor() {
		_TestSetup ts = GameObject.FindObjectOfType<_TestSetup>();
		if (ts != null && ts.Mount != null) {
			if (ts.MountVisualLevel == 2) {
				return "lvl05";
			}
			if (ts.MountVisualLevel == 3) {
				return "lvl10";
			}
			if (ts.MountVisualLevel == 4) {
				return "lvl15";
			}
			return "default";
		} else {
			return "default";
		}
	}

	public string GetMountAnimationSkin() {
		string shortCode = GetCurrentMountShortCode();
		if (shortCode != null) {
			return GetMountAnimationSkin(shortCode);
		} else {
			return "default";
		}
	}

	/// <summary>
	/// Mounts use "default" as the base skin where characters use lvl00.
	/// </summary>
	public string GetMountAnimationSkin(string shortCode) {
		int lvl = GetMountLevel(shortCode);
		if (lvl >= 15) {
			return "lvl15";
		} else if (lvl >= 10) {
			return "lvl10";
		} else if (lvl >= 5) {
			return "lvl05";
		} else {
			return "default";
		}
	}

	public string GetMountSkinIdForLevel(int level) {
		if (level >= 15) {
			return "lvl15";
		} else if (level >= 10) {
			return "lvl10";
		} else if (level >= 5) {
			return "lvl05";
		} else {
			return "default";
		}
	}

	/// <summary>
	/// Stores the level as a double without regenerating the bonuses; the mount must be owned.
	/// </summary>
	public void SetMountLevel(string shortCode, int level) {
		Hashtable htMounts = (Hashtable)htScriptData["mounts"];
		Hashtable curMountData = (Hashtable)htMounts[shortCode];
		curMountData["level"] = ((double)level);
	}
	
	public string GetMountPreview() {
		if (htScriptData.Contains("curMount")) {
			string mountShortCode = (string)htScriptData["curMount"];
			return GetMountPreview(mountShortCode);
		} else {
			return null;
		}
	}
	public string GetMountPreview(string mountShortCode) {
		if (mountShortCode.Length == 0 || mountShortCode.Equals("null")) {
			return null;	
		}

		Hashtable ht = SWVStoreData.shared.GetMountData(mountShortCode);
		return (string)ht["prvname"];
	}

	public string GetMountIconName(string mountShortCode) {
		if (mountShortCode.Length == 0 || mountShortCode.Equals("null")) {
			return null;	
		}
		
		Hashtable ht = SWVStoreData.shared.GetMountData(mountShortCode);
		return (string)ht["icon"];
	}
	
	public string GetMountPrefabPath() {
		if (htScriptData.Contains("curMount")) {
			string mountShortCode = (string)htScriptData["curMount"];
			return GetMountPrefabPath(mountShortCode);
		} else {
			return null;
		}
	}
	public string GetMountPrefabPath(string shortCode) {
		if (shortCode.Length == 0 || shortCode.Equals("null")) {
			return null;	
		}
		
		Hashtable ht = SWVStoreData.shared.GetMountData(shortCode);
		return (string)ht["pfbpath"];
	}

	/// <summary>
	/// Unlike the character and pet variants, returns null when the store has no data for the
	/// mount.
	/// </summary>
	public string GetMountAssetBundlePath(string shortCode) {
		if (shortCode.Length == 0 || shortCode.Equals("null")) {
			return null;	
		}
		
		Hashtable ht = SWVStoreData.shared.GetMountData(shortCode);
		if (ht == null) {
			return null;	
		}
		
		string s = (string)ht["abundle"];
		if (s != null) {
			return "file://" + ResourcesDownloadManager.downloadPath + "/" + s + ResourcesDownloadManager.assetBundleExtension;
		}
		return null;
	}

	public string GetMountPrefabNameInAssetBundle(string shortCode) {
		if (shortCode.Length == 0 || shortCode.Equals("null")) {
			return null;	
		}
		
		Hashtable ht = SWVStoreData.shared.GetMountData(shortCode);
		if (ht.ContainsKey("pfname2")) {
			return (string)ht["pfname2"];
		} else if (ht.ContainsKey("pfname")) {
			return (string)ht["pfname"];
		} else {
			SWDebug.Log("There's no 'pfname'");
			return null;
		}
	}
	#endregion
	
	
	#region Pets
	/// <summary>
	/// true selects the running pet slot curRpet, and false selects the flying slot curFpet.
	/// </summary>
	public string GetPetPrefabPath (bool currentIsRunningPet) {
		string curPlayerKey = currentIsRunningPet ? "curRpet" : "curFpet";
		if (htScriptData.Contains(curPlayerKey)) {
			string shortCode = (string)htScriptData[curPlayerKey];
			return GetPetPrefabPath(shortCode);
		} else {
			return null;
		}
	}
	public string GetPetPrefabPath (string shortCode) {
		if (shortCode.Length == 0 || shortCode.Equals("null")) {
			return null;
		}
		Hashtable ht = SWVStoreData.shared.GetPetData(shortCode);
		return (string)ht["pfbpath"];
	}
	
	public string GetPetIconName(string shortCode) {
		if (shortCode.Length == 0 || shortCode.Equals("null")) {
			return null;
		}
		Hashtable ht = SWVStoreData.shared.GetPetData(shortCode);
		return (string)ht["icon"];
	}
	
	public string GetPetAssetBundlePath (string shortCode) {
		if (shortCode.Length == 0 || shortCode.Equals("null")) {
			return null;
		}
		
		Hashtable ht = SWVStoreData.shared.GetPetData(shortCode);
		string s = (string)ht["abundle"];
		if (s != null) {
			return "file://" + ResourcesDownloadManager.downloadPath + "/" + s + ResourcesDownloadManager.assetBundleExtension;
		}
		return null;
	}

	public string GetPetPrefabNameInAssetBundle(string shortCode) {
		if (shortCode.Length == 0 || shortCode.Equals("null")) {
			return null;
		}
		Hashtable ht = SWVStoreData.shared.GetPetData(shortCode);
		if (ht.ContainsKey("pfname")) {
			return (string)ht["pfname"];
		} else {
			SWDebug.Log("There's no 'pfname'");
			return null;
		}
	}
	
	/// <summary>
	/// Loads the pet's bundle synchronously: the loop polls the WWW request until it finishes, so
	/// the call returns only after the file is read. The prefab is instantiated before
	/// Unload(false), which frees the bundle but keeps the loaded assets for the new instance.
	/// Returns null when the pet has no bundle.
	/// </summary>
	public GameObject InstantiatePetFromAssetBundle(string shortCode) {
		SWDebug.Log("SHORTCODE:" + shortCode);
		string fileName = GetPetAssetBundlePath(shortCode);
		SWDebug.Log("LOAD:" + fileName);
		if (fileName != null) {
			WWW tempLoad = new WWW(fileName);
			while (!tempLoad.isDone) {
				Debug.Log("Loading:" + tempLoad.progress);
			}

			SWDebug.Log("Get Asset:" + GetPetPrefabNameInAssetBundle(shortCode));
			GameObject loadPreFabTemp = tempLoad.assetBundle.LoadAsset(GetPetPrefabNameInAssetBundle(shortCode), typeof(GameObject)) as GameObject;
			GameObject curPrefabTmp = (GameObject)GameObject.Instantiate(loadPreFabTemp);
			tempLoad.assetBundle.Unload(false);
		
			return curPrefabTmp;
		} else {
			return null;
		}
	}
	#endregion
	
	
	#region Active Characters, Mounts and Pets
	/// <summary>
	/// Maps both a missing value and the stored "null" marker to null, so callers need only one
	/// null check.
	/// </summary>
	public string GetCurrentCharacterShortCode() {
		string charShortCode = (string)htScriptData["curChar"];
		if (charShortCode == null || charShortCode.Equals("null")) {
			return null;
		} else {
			return charShortCode;
		}
	}
	/// <summary>
	/// A missing curMount key is treated the same as the "null" marker.
	/// </summary>
	public string GetCurrentMountShortCode() {
		if (htScriptData.ContainsKey("curMount")) {
			string mountShortCode = (string)htScriptData["curMount"];
			if (mountShortCode == null || mountShortCode.Equals("null")) {
				return null;
			} else {
				return mountShortCode;
			}
		} else {
			return null;
		}
	}

	/// <summary>
	/// Relay character code; htScriptData must exist.
	/// </summary>
	public string GetRelayCharacterShortCode() {
		string charShortCode = (string)htScriptData["relChar"];
		if (charShortCode == null || charShortCode.Equals("null")) {
			return null;
		} else {
			return charShortCode;
		}
	}

	public string GetCurrentFlyingPetShortCode() {
		if (htScriptData.Contains("curFpet")) {
			string shortCode = (string)htScriptData["curFpet"];
			if (shortCode == null || shortCode.Equals("null")) {
				return null;
			} else {
				return shortCode;
			}
		} else {
			return null;
		}
	}
	
	public string GetCurrentRunningPetShortCode() {
		if (htScriptData.Contains("curRpet")) {
			string shortCode = (string)htScriptData["curRpet"];
			if (shortCode == null || shortCode.Equals("null")) {
				return null;
			} else {
				return shortCode;
			}
		} else {
			return null;
		}
	}

	/// <summary>
	/// Also refreshes the cached current character table. If the code is not owned, the cache
	/// becomes null and curCharData looks it up again on the next access.
	/// </summary>
	public void SetCurrentCharacterShortCode(string shortCode) {
		htScriptData["curChar"] = shortCode;
		Hashtable htChars = (Hashtable)htScriptData["chars"];
		htCurCharData = (Hashtable)htChars[shortCode];
	}

	public void SetRelayCharacterShortCode(string shortCode) {
		htScriptData["relChar"] = shortCode;
	}
	
	/// <summary>
	/// Pass the string "null" to clear the mount, which also clears the cache. A real null would
	/// reach the mounts lookup and make Hashtable throw on the null key.
	/// </summary>
	public void SetCurrentMountShortCode(string shortCode) {
		htScriptData["curMount"] = shortCode;
		if (shortCode != "null") {
			Hashtable htMounts = (Hashtable)htScriptData["mounts"];
			htCurMountData = (Hashtable)htMounts[shortCode];
		} else {
			htCurMountData = null;
		}
	}

	/// <summary>
	/// A null argument is stored as the "null" marker, which the getters translate back to null.
	/// </summary>
	public void SetCurrentFlyingPetShortCode(string shortCode) {
		if (shortCode == null) {
			shortCode = "null";
		}
		
		if (htScriptData.ContainsKey("curFpet")) {
			htScriptData["curFpet"] = shortCode;
		} else {
			htScriptData.Add("curFpet", shortCode);
		}
	}
	
	
	public void SetCurrentRunningPetShortCode(string shortCode) {
		if (shortCode == null) {
			shortCode = "null";
		}
		
		if (htScriptData.ContainsKey("curRpet")) {
			htScriptData["curRpet"] = shortCode;
		} else {
			htScriptData.Add("curRpet", shortCode);
		}
	}
	#endregion
	

	#region Check Inventory
	/// <summary>
	/// Ownership checks test for the key in the matching script data table, and a missing table
	/// means nothing is owned.
	/// </summary>
	public bool HasCharacter(string shortCode) {
		Hashtable htChars = (Hashtable)htScriptData["chars"];
		if (htChars != null) {
			return htChars.Contains(shortCode);
		} else {
			return false;
		}
	}
	public bool HasMount(string shortCode) {
		Hashtable htMounts = (Hashtable)htScriptData["mounts"];
		if (htMounts != null) {
			return htMounts.Contains(shortCode);
		} else {
			return false;
		}
	}
	public bool HasPet(string shortCode) {
		Hashtable htPets = (Hashtable)htScriptData["pets"];
		if (htPets != null) {
			return htPets.Contains(shortCode);
		} else {
			return false;
		}
	}
	/// <summary>
	/// Pet counts come from virtualGoods, not from the pets table that HasPet checks.
	/// </summary>
	public int GetPetCount(string shortCode) {
		return GetVirtualItemCount(shortCode);
	}
	#endregion
	
	
	#region Account data updates
	
	/// <summary>
	/// Merges a server response into the stored account, applying only its scriptData.accountUpdate
	/// section. Currency and power-up change flags collect along the way, so the matching SWGM
	/// events fire once at the end. Active buffs are refreshed from the same response even when
	/// accountUpdate is absent.
	/// </summary>
	public void UpdateAccountData(Hashtable htData) {
		if (htData.ContainsKey("scriptData")) {
			// This local shadows the htScriptData field, so within this method htScriptData names
			// the response's scriptData. The property setters used below, such as Coins and
			// UserLevel, go through the stored account.
			Hashtable htScriptData = (Hashtable)htData["scriptData"];
			if (htScriptData != null && htScriptData.ContainsKey ("accountUpdate")) {
				bool currencyDidChange = false;
				bool didChangePremiumPowerUps = false;
				Hashtable htAccountUpdate = (Hashtable)htScriptData["accountUpdate"];
				// update currencies
				if (htAccountUpdate.ContainsKey("currency1")) {
					// Currency values go through the property setters, which store longs in the
					// account details.
					Coins = SWHelper.SafeIntCast(htAccountUpdate["currency1"]);
					currencyDidChange = true;
				}
				if (htAccountUpdate.ContainsKey("currency2")) {
					Skulls = SWHelper.SafeIntCast(htAccountUpdate["currency2"]);
					currencyDidChange = true;
				}
				if (htAccountUpdate.ContainsKey("currency3")) {
					Hearts = SWHelper.SafeIntCast(htAccountUpdate["currency3"]);
					currencyDidChange = true;
				}
				if (htAccountUpdate.ContainsKey("FGRARE")) {
					RareFusionGems = SWHelper.SafeIntCast(htAccountUpdate["FGRARE"]);
					currencyDidChange = true;
				}
				if (htAccountUpdate.ContainsKey("FGVERYRARE")) {
					VeryRareFusionGems = SWHelper.SafeIntCast(htAccountUpdate["FGVERYRARE"]);
					currencyDidChange = true;
				}
				if (htAccountUpdate.ContainsKey("FGEPIC")) {
					EpicFusionGems = SWHelper.SafeIntCast(htAccountUpdate["FGEPIC"]);
					currencyDidChange = true;
				}

				// friend points
				if (htAccountUpdate.ContainsKey("cfrps")) {
					currentFriendPoints = SWHelper.SafeIntCast(htAccountUpdate["cfrps"]);
					// The friend point view, when present, is refreshed directly rather than
					// through an event.
					if (SWGM.shared.ssc != null) {
						SWGM.shared.ssc.UpdateFriendPoints();
					}
				}
				if (htAccountUpdate.ContainsKey("tfrps")) {
					totalFriendPoints = SWHelper.SafeIntCast(htAccountUpdate["tfrps"]);
				}
				if (htAccountUpdate.ContainsKey("dfrps")) {
					dailyFriendPoints = SWHelper.SafeIntCast(htAccountUpdate["dfrps"]);
				}
				
				// ppu values
				if (htAccountUpdate.ContainsKey("PPU_STARTDASH")) {
					UpdateVirtualItem("PPU_STARTDASH", SWHelper.SafeIntCast(htAccountUpdate["PPU_STARTDASH"]));
					didChangePremiumPowerUps = true;
				}
				if (htAccountUpdate.ContainsKey("PPU_FINALDASH")) {
					UpdateVirtualItem("PPU_FINALDASH", SWHelper.SafeIntCast(htAccountUpdate["PPU_FINALDASH"]));
					didChangePremiumPowerUps = true;
				}
				if (htAccountUpdate.ContainsKey("PPU_SHIELD")) {
					UpdateVirtualItem("PPU_SHIELD", SWHelper.SafeIntCast(htAccountUpdate["PPU_SHIELD"]));
					didChangePremiumPowerUps = true;
				}
				if (htAccountUpdate.ContainsKey("PPU_RELAY")) {
					UpdateVirtualItem("PPU_RELAY", SWHelper.SafeIntCast(htAccountUpdate["PPU_RELAY"]));
					didChangePremiumPowerUps = true;
				}

				// experience and level
				if (htAccountUpdate.ContainsKey("exp")) {
					// The level fields are applied only together with exp, so a ulvl without exp
					// in the same update is ignored. The stats view refreshes after all of them
					// are set; rank bonuses are not regenerated here.
					Experience = SWHelper.SafeIntCast(htAccountUpdate["exp"]);
					if (htAccountUpdate.ContainsKey("ulvl")) {
						UserLevel = SWHelper.SafeIntCast(htAccountUpdate["ulvl"]);
					}
					if (htAccountUpdate.ContainsKey("nextExp")) {
						ExperienceForNextLevel = SWHelper.SafeIntCast(htAccountUpdate["nextExp"]);
					}
					if (htAccountUpdate.ContainsKey("lastExp")) {
						ExperienceForLastLevel = SWHelper.SafeIntCast(htAccountUpdate["lastExp"]);
					}
					StatsOverviewController.UpdateCurrentView();
				}

				// new pet
				if (htAccountUpdate.ContainsKey("pets")) {
					// Each pet's amount is written to virtualGoods, and its short code is added to
					// the pets table with an empty entry if it is not listed yet.
					ArrayList pets = (ArrayList)htAccountUpdate["pets"];
					if (!htScriptData.ContainsKey("pets")) {
						htScriptData.Add("pets", new Hashtable());
					}
					Hashtable htScriptDataPets = (Hashtable)htScriptData["pets"];
					foreach (Hashtable htPet in pets) {
						UpdateVirtualItem((string)htPet["shortCode"], SWHelper.SafeIntCast(htPet["amount"]));
						if (!htScriptDataPets.ContainsKey((string)htPet["shortCode"])) {
							htScriptDataPets.Add((string)htPet["shortCode"], new Hashtable());
						}
					}
				}
				
				// new mount
				if (htAccountUpdate.ContainsKey("mount")) {
					// A newly granted mount is added at level 0 and its bonus table is generated
					// at once. A mount that is already owned is left as it is.
					Hashtable htScriptDataMounts = (Hashtable)htScriptData["mounts"];
					if (htScriptDataMounts == null) {
						htScriptDataMounts = new Hashtable();
						htScriptData.Add("mounts", htScriptDataMounts);
					}
					
					string newMountShortCode = SWHelper.SafeStringCast(htAccountUpdate["mount"]);
					if (!htScriptDataMounts.ContainsKey(newMountShortCode)) {
						Hashtable htData2 = new Hashtable();
						htData2.Add("level", 0);
						htScriptDataMounts.Add(newMountShortCode, htData2);
						GenerateMountData(newMountShortCode, htData2);
						
						UpdateVirtualItem(newMountShortCode, 1);
					}
				}

				// A leveled mount is inserted with its reported level only when it is not present
				// yet; for an owned mount this branch changes nothing.
				if (htAccountUpdate.ContainsKey("leveledMount")) {
					Hashtable htMount = (Hashtable)htAccountUpdate["leveledMount"];
					string newMountShortCode = SWHelper.SafeStringCast(htMount["shortCode"]);
					int level = SWHelper.SafeIntCast(htMount["level"]);
	
					Hashtable htScriptDataMounts = (Hashtable)htScriptData["mounts"];
					if (htScriptDataMounts == null) {
						htScriptDataMounts = new Hashtable();
						htScriptData.Add("mounts", htScriptDataMounts);
					}

					if (!htScriptDataMounts.ContainsKey(newMountShortCode)) {
						Hashtable htData2 = new Hashtable();
						htData2.Add("level", level);
						htScriptDataMounts.Add(newMountShortCode, htData2);
						GenerateMountData(newMountShortCode, htData2);
						UpdateVirtualItem(newMountShortCode, 1);
					}
				}

				// new character
				if (htAccountUpdate.ContainsKey("character")) {
					// Follows the same pattern for characters; a missing chars table is logged and
					// created.
					Hashtable htScriptDataChars = (Hashtable)htScriptData["chars"];
					if (htScriptDataChars == null) {
						UnityEngine.Debug.LogError("There's no character level data!!! At least Nosferatu should be there!!!!");
						htScriptDataChars = new Hashtable();
						htScriptData.Add("chars", htScriptDataChars);
					}
					
					string newCharShortCode = SWHelper.SafeStringCast(htAccountUpdate["character"]);
					if (!htScriptDataChars.ContainsKey(newCharShortCode)) {
						Hashtable htData2 = new Hashtable();
						htData2.Add("level", 0);
						htScriptDataChars.Add(newCharShortCode, htData2);
						GenerateCharacterData(newCharShortCode, htData2);
						
						UpdateVirtualItem(newCharShortCode, 1);
					}
				}
				
				// Mirrors leveledMount: only an unknown character is added, with the reported
				// level.
				if (htAccountUpdate.ContainsKey("leveledCharacter")) {
					Hashtable htCharacter = (Hashtable)htAccountUpdate["leveledCharacter"];
					string newCharShortCode = SWHelper.SafeStringCast(htCharacter["shortCode"]);
					int level = SWHelper.SafeIntCast(htCharacter["level"]);

					Hashtable htScriptDataChars = (Hashtable)htScriptData["chars"];
					if (htScriptDataChars == null) {
						UnityEngine.Debug.LogError("There's no character level data!!! At least Nosferatu should be there!!!!");
						htScriptDataChars = new Hashtable();
						htScriptData.Add("chars", htScriptDataChars);
					}

					if (!htScriptDataChars.ContainsKey(newCharShortCode)) {
						Hashtable htData2 = new Hashtable();
						htData2.Add("level", level);
						htScriptDataChars.Add(newCharShortCode, htData2);
						GenerateCharacterData(newCharShortCode, htData2);
						UpdateVirtualItem(newCharShortCode, 1);
					}
				}
				
				// FBInvites is replaced as a whole; friendsInvitesSent and
				// friendsInvitedFacebookIdsList count its keys.
				if (htAccountUpdate.ContainsKey("FBInvites")) {
					if (htScriptData.ContainsKey("FBInvites")) {
						htScriptData["FBInvites"] = htAccountUpdate["FBInvites"];
					} else {
						htScriptData.Add("FBInvites", htAccountUpdate["FBInvites"]);
					}
				}
				
				if (htAccountUpdate.ContainsKey("rewardedGoldBonus")) {
					rewardedGoldBonus = SWHelper.SafeIntCast(htAccountUpdate["rewardedGoldBonus"]);
				}
				if (htAccountUpdate.ContainsKey("rewardedScoreBonus")) {
					rewardedScoreBonus = SWHelper.SafeIntCast(htAccountUpdate["rewardedScoreBonus"]);
				}
				
				// The remaining rewarded-video count is kept in SWVStoreData, and the event lets
				// listeners refresh.
				if (htAccountUpdate.ContainsKey("remainingRewardedVideos")) {
					SWVStoreData.shared.SetRemainingDailyVideos(SWHelper.SafeIntCast(htAccountUpdate["remainingRewardedVideos"]));
					SWGM.shared.RaiseEvent_UpdateRemainingRewardedVideos();
				}

				// A non-null stats table replaces the previous one, and htStatsData is repointed
				// so the stats properties read the new values.
				if (htAccountUpdate.ContainsKey("stats") && htAccountUpdate["stats"] != null) {
					if (htScriptData.ContainsKey("stats")) {
						htScriptData["stats"] = (Hashtable)htAccountUpdate["stats"];
					} else {
						htScriptData.Add("stats", (Hashtable)htAccountUpdate["stats"]);
					}
					htStatsData = (Hashtable)htScriptData["stats"];
				}

				// The literal "null" unlinks Facebook when an FBID is already present: the key is
				// removed, and so is the FB entry under the account's externalIds. Any other value
				// replaces or adds the id.
				if (htAccountUpdate.ContainsKey("FBID")) {
					if (htScriptData.Contains("FBID")) {
						if (SWHelper.SafeStringCast(htAccountUpdate["FBID"]).Equals("null")) {
							htScriptData.Remove("FBID");
							if (htAccountDetails.ContainsKey("externalIds")) {
								Hashtable htExternalIds = (Hashtable)htAccountDetails["externalIds"];
								if (htExternalIds.ContainsKey("FB")) {
									htExternalIds.Remove("FB");
								}
							}
						} else {
							htScriptData["FBID"] = htAccountUpdate["FBID"];
						}
					} else {
						htScriptData.Add("FBID", htAccountUpdate["FBID"]);
					}
				}

				// Applies the same unlink rule to the Game Center id.
				if (htAccountUpdate.ContainsKey("GCID")) {
					if (htScriptData.Contains("GCID")) {
						if (SWHelper.SafeStringCast(htAccountUpdate["GCID"]).Equals("null")) {
							htScriptData.Remove("GCID");
							if (htAccountDetails.ContainsKey("externalIds")) {
								Hashtable htExternalIds = (Hashtable)htAccountDetails["externalIds"];
								if (htExternalIds.ContainsKey("GC")) {
									htExternalIds.Remove("GC");
								}
							}
						} else {
							htScriptData["GCID"] = htAccountUpdate["GCID"];
						}
					} else {
						htScriptData.Add("GCID", htAccountUpdate["GCID"]);
					}
				}

				// A negative heart time removes the timer, and the start scene then refreshes its
				// display.
				if (htAccountUpdate.ContainsKey("tRNH")) {
					RemainingTimeToNextHeart = SWHelper.SafeIntCast(htAccountUpdate["tRNH"]);
					StartSceneController.UpdateTimerLastHeart();
				}

				// The events fire after every field is applied, so listeners see the finished
				// state.
				if (currencyDidChange) {
					SWGM.shared.RaiseEvent_UpdateCurrencies();
				}
				
				if (didChangePremiumPowerUps) {
					SWGM.shared.RaiseEvent_UpdatePurchasablePowerUpShop();
				}
			}
		}
		// Reads scriptData.activeBuffs from the same response on every call; without script data
		// it does nothing.
		shared.UpdateActiveBuffs(htData);
	}
	
	/// <summary>
	/// Inserts or replaces an item count in virtualGoods, creating that table when it is missing.
	/// Counts are stored as boxed ints, and htAccountDetails must exist.
	/// </summary>
	public void UpdateVirtualItem(string shortCode, int amount) {
		Hashtable htVirtualGoods = (Hashtable)htAccountDetails["virtualGoods"];
		if (htVirtualGoods == null) {
			htVirtualGoods = new Hashtable();
			htAccountDetails.Add("virtualGoods", htVirtualGoods);
		}
		if (htVirtualGoods != null) {
			if (htVirtualGoods.ContainsKey(shortCode)) {
				htVirtualGoods[shortCode] = amount;
				SWDebug.Log("Set " + shortCode + " is " + amount);
			} else {
				htVirtualGoods.Add(shortCode, amount);
				SWDebug.Log("Add " + shortCode + " is " + amount);
			}
		}
	}
	#endregion
	
	
	#region Bonus Calculations
	/// <summary>
	/// Sums every flat gold source for the current loadout: the pet, mount and character store
	/// advantages, the mount gold buff, the summed character and mount level bonuses, the user rank
	/// bonus and the rewarded bonus. Example: pets 5, mount 10, buff 2, character 20, level bonuses
	/// 3 and 4, rank 6 and rewarded 0 give 50.
	/// </summary>
	public int GetTotalGoldBonus() {
		int totalBonus = 0;

		if (GetCurrentFlyingPetShortCode() != null) {
			totalBonus += SWVStoreData.shared.GetPetAdvantageCoins(GetCurrentFlyingPetShortCode());
		}
		if (GetCurrentRunningPetShortCode() != null) {
			totalBonus += SWVStoreData.shared.GetPetAdvantageCoins(GetCurrentRunningPetShortCode());
		}
		if (GetCurrentMountShortCode() != null) {
			totalBonus += SWVStoreData.shared.GetMountAdvantageCoins(GetCurrentMountShortCode());
			// The mountGoldBonus buff value is truncated to an int and counts only while a mount
			// is equipped.
			totalBonus += (int)GetValueForBuffAdvantage("mountGoldBonus");
		}
		totalBonus += SWVStoreData.shared.GetCharacterAdvantageCoins(GetCurrentCharacterShortCode());

		totalBonus += curCharacterCoinsBonus;
		totalBonus += curMountCoinsBonus;
		totalBonus += curUserCoinsBonus;

		totalBonus += rewardedGoldBonus;
		return totalBonus;
	}
	
	/// <summary>
	/// Uses the same sources as the gold total, except for the buff term.
	/// </summary>
	public int GetTotalScoreBonus() {
		int totalBonus = 0;

		if (GetCurrentFlyingPetShortCode() != null) {
			totalBonus += SWVStoreData.shared.GetPetAdvantageScore(GetCurrentFlyingPetShortCode());
		}
		if (GetCurrentRunningPetShortCode() != null) {
			totalBonus += SWVStoreData.shared.GetPetAdvantageScore(GetCurrentRunningPetShortCode());
		}
		if (GetCurrentMountShortCode() != null) {
			totalBonus += SWVStoreData.shared.GetMountAdvantageScore(GetCurrentMountShortCode());
		}
		totalBonus += SWVStoreData.shared.GetCharacterAdvantageScore(GetCurrentCharacterShortCode());

		totalBonus += curCharacterScoreBonus;
		totalBonus += curMountScoreBonus;
		totalBonus += curUserScoreBonus;

		totalBonus += rewardedScoreBonus;
		return totalBonus;
	}
	
	/// <summary>
	/// Adds the character's level bonus and store advantage, each equipped pet's store advantage,
	/// and the mount's store advantage plus level bonus. The mount terms apply only while a mount
	/// is selected, and the user rank magnet bonus is not included.
	/// </summary>
	public float GetTotalAdvantageMagnet() {
		float totalMagnetBonus = 0;

		// from character
		totalMagnetBonus += curCharacterMagnetBonus;

		SWDebug.Log("Total Magnet = " + totalMagnetBonus);

		string charShortCode = GetCurrentCharacterShortCode();
		if (charShortCode != null) {
			// from char
			float charMagnet = SWVStoreData.shared.GetCharacterAdvantageMagnet(charShortCode);
			totalMagnetBonus += charMagnet;
		}
		
		// from pet
		string flyingShortCode = GetCurrentFlyingPetShortCode();
		if (flyingShortCode != null) {
			// from flying pet
			float petMagnet = SWVStoreData.shared.GetPetAdvantageMagnet(flyingShortCode);
			totalMagnetBonus += petMagnet;
		}
		string runningShortCode = GetCurrentRunningPetShortCode();
		if (runningShortCode != null) {
			// from running pet
			float petMagnet = SWVStoreData.shared.GetPetAdvantageMagnet(runningShortCode);
			totalMagnetBonus += petMagnet;
		}
		
		// from mount
		string mountShortCode = GetCurrentMountShortCode();
		if (mountShortCode != null) {
			// from mount
			float mountMagnet = SWVStoreData.shared.GetMountAdvantageMagnet(mountShortCode);
			totalMagnetBonus += mountMagnet;
			totalMagnetBonus += curMountMagnetBonus;
		}

		SWDebug.Log("Total Magnet = " + totalMagnetBonus);

		return totalMagnetBonus;
	}

	/// <summary>
	/// Speedburst total, built the same way as GetTotalAdvantageMagnet; the bridge and giant totals
	/// below follow the same pattern.
	/// </summary>
	public float GetTotalAdvantageSpeedburst() {
		float totalAdvantageSpeedburst = 0;
		
		// from character
		totalAdvantageSpeedburst += curCharacterSpeedburstBonus;

		string charShortCode = GetCurrentCharacterShortCode();
		if (charShortCode != null) {
			// from char
			float charSpeedburst = SWVStoreData.shared.GetCharacterAdvantageSpeedburst(charShortCode);
			totalAdvantageSpeedburst += charSpeedburst;
		}
		
		// from pet
		string flyingShortCode = GetCurrentFlyingPetShortCode();
		if (flyingShortCode != null) {
			// from flying pet
			float petSpeedburst = SWVStoreData.shared.GetPetAdvantageSpeedburst(flyingShortCode);
			totalAdvantageSpeedburst += petSpeedburst;
		}
		string runningShortCode = GetCurrentRunningPetShortCode();
		if (runningShortCode != null) {
			// from running pet
			float petSpeedburst = SWVStoreData.shared.GetPetAdvantageSpeedburst(runningShortCode);
			totalAdvantageSpeedburst += petSpeedburst;
		}
		
		// from mount
		string mountShortCode = GetCurrentMountShortCode();
		if (mountShortCode != null) {
			// from mount
			float mountSpeedburst = SWVStoreData.shared.GetMountAdvantageSpeedburst(mountShortCode);
			totalAdvantageSpeedburst += mountSpeedburst;
			totalAdvantageSpeedburst += curMountSpeedburstBonus;
		}
		
		return totalAdvantageSpeedburst;
	}

	public float GetTotalAdvantageBridge() {
		float totalAdvantageBridge = 0;
		
		// from character
		totalAdvantageBridge += curCharacterBridgeBonus;
		
		string charShortCode = GetCurrentCharacterShortCode();
		if (charShortCode != null) {
			// from char
			float charBridge = SWVStoreData.shared.GetCharacterAdvantageBridge(charShortCode);
			totalAdvantageBridge += charBridge;
		}
		
		// from pet
		string flyingShortCode = GetCurrentFlyingPetShortCode();
		if (flyingShortCode != null) {
			// from flying pet
			float petBridge = SWVStoreData.shared.GetPetAdvantageBridge(flyingShortCode);
			totalAdvantageBridge += petBridge;
		}
		string runningShortCode = GetCurrentRunningPetShortCode();
		if (runningShortCode != null) {
			// from running pet
			float petBridge = SWVStoreData.shared.GetPetAdvantageBridge(runningShortCode);
			totalAdvantageBridge += petBridge;
		}
		
		// from mount
		string mountShortCode = GetCurrentMountShortCode();
		if (mountShortCode != null) {
			// from mount
			float mountBridge = SWVStoreData.shared.GetMountAdvantageBridge(mountShortCode);
			totalAdvantageBridge += mountBridge;
			totalAdvantageBridge += curMountBridgeBonus;
		}
		
		return totalAdvantageBridge;
	}

	public float GetTotalAdvantageGiant() {
		float totalAdvantageGiant = 0;
		
		// from character
		totalAdvantageGiant += curCharacterGiantBonus;
		
		string charShortCode = GetCurrentCharacterShortCode();
		if (charShortCode != null) {
			// from char
			float charGiant = SWVStoreData.shared.GetCharacterAdvantageGiant(charShortCode);
			totalAdvantageGiant += charGiant;
		}
		
		// from pet
		string flyingShortCode = GetCurrentFlyingPetShortCode();
		if (flyingShortCode != null) {
			// from flying pet
			float petGiant = SWVStoreData.shared.GetPetAdvantageGiant(flyingShortCode);
			totalAdvantageGiant += petGiant;
		}
		string runningShortCode = GetCurrentRunningPetShortCode();
		if (runningShortCode != null) {
			// from running pet
			float petGiant = SWVStoreData.shared.GetPetAdvantageGiant(runningShortCode);
			totalAdvantageGiant += petGiant;
		}
		
		// from mount
		string mountShortCode = GetCurrentMountShortCode();
		if (mountShortCode != null) {
			// from mount
			float mountGiant = SWVStoreData.shared.GetMountAdvantageGiant(mountShortCode);
			totalAdvantageGiant += mountGiant;
			totalAdvantageGiant += curMountGiantBonus;
		}
		
		return totalAdvantageGiant;
	}

	/// <summary>
	/// Counts only the level-based bchance bonuses of the character and mount, with no store or pet
	/// values.
	/// </summary>
	public float GetTotalBabyChance() {
		float totalBabyChance = shared.curCharacterBabyChanceBonus + shared.curMountBabyChanceBonus;
		return totalBabyChance;
	}

	/// <summary>
	/// Starts from the same character and mount bchance bonuses as GetTotalBabyChance, then adds
	/// each equipped pet's crown-chance advantage.
	/// </summary>
	public float GetTotalCrownChance() {
		float totalCrownChance = shared.curCharacterBabyChanceBonus + shared.curMountBabyChanceBonus;

		string flyingShortCode = GetCurrentFlyingPetShortCode();
		if (flyingShortCode != null) {
			// from flying pet
			float petCrownChance = SWVStoreData.shared.GetPetAdvantageCrownChance(flyingShortCode);
			totalCrownChance += petCrownChance;
		}

		string runningShortCode = GetCurrentRunningPetShortCode();
		if (runningShortCode != null) {
			// from running pet
			float petCrownChance = SWVStoreData.shared.GetPetAdvantageCrownChance(runningShortCode);
			totalCrownChance += petCrownChance;
		}

		return totalCrownChance;
	}

	/// <summary>
	/// Counts how many level entries, from l1 up to the current character level or up to 20 with
	/// getMax, mention powerUpId; l0 is not counted. Example: if l3 and l7 contain shield and the
	/// character is level 5, the result is 1, and with getMax it is 2.
	/// </summary>
	public int GetPowerUpLevelForCharacter(string powerUpId, bool getMax = false) {
		Hashtable htGameDataLevelups = SWVStoreData.shared.GetGameDataLevelUpCharacters();
		if (htGameDataLevelups == null) {
			return 0;
		}
		int edgeLvl = getMax ? 20 : shared.GetCharacterLevel();
		int numToReturn = 0;
		for (int i = 1; i <= edgeLvl; i++) {
			string lvlString = "l" + i;
			if (htGameDataLevelups.ContainsKey(lvlString)) {
				Hashtable htGameDataLevelup = (Hashtable)htGameDataLevelups[lvlString];
				if (htGameDataLevelup.ContainsKey(powerUpId)) {
					numToReturn++;
				}
			}
		}
		return numToReturn;
	}

	/// <summary>
	/// Mount variant: a negative level, meaning no mount value, yields 0, and level 0 also yields 0
	/// because the loop never runs.
	/// </summary>
	public int GetPowerUpLevelForMount(string powerUpId, bool getMax = false) {
		Hashtable htGameDataLevelups = SWVStoreData.shared.GetGameDataLevelUpMounts();
		if (htGameDataLevelups == null) {
			return 0;
		}
		int edgeLvl = getMax ? 20 : shared.GetMountLevel();
		if (edgeLvl < 0) {
			return 0;
		}
		int numToReturn = 0;
		for (int i = 1; i <= edgeLvl; i++) {
			string lvlString = "l" + i;
			if (htGameDataLevelups.ContainsKey(lvlString)) {
				Hashtable htGameDataLevelup = (Hashtable)htGameDataLevelups[lvlString];
				if (htGameDataLevelup.ContainsKey(powerUpId)) {
					numToReturn++;
				}
			}
		}
		return numToReturn;
	}

	#region Total overall Getters
	/// <summary>
	/// Cached totals use -1 as "not computed". The first read sums the parts and stores the result,
	/// and ResetTotalGetters puts the sentinel back; a sum that comes out negative is recomputed on
	/// every read.
	/// </summary>
	private float _totalStartDash = -1f;
	/// <summary>
	/// The start dash adds the active power-up value to the character advantage and to the
	/// advantage of each equipped mount and pet.
	/// </summary>
	public float totalStartDash {
		get {
			if (_totalStartDash < 0) {
				_totalStartDash = ActivePPU_GetStartDash() + SWVStoreData.shared.GetCharacterAdvantageStartDash(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalStartDash += SWVStoreData.shared.GetMountAdvantageStartDash(GetCurrentMountShortCode());
				}
				if (GetCurrentFlyingPetShortCode() != null) {
					_totalStartDash += SWVStoreData.shared.GetPetAdvantageStartDash(GetCurrentFlyingPetShortCode());
				}
				if (GetCurrentRunningPetShortCode() != null) {
					_totalStartDash += SWVStoreData.shared.GetPetAdvantageStartDash(GetCurrentRunningPetShortCode());
				}
			}
			return _totalStartDash;
		}
	}

	private float _totalFinalDash = -1f;
	public float totalFinalDash {
		get {
			if (_totalFinalDash < 0) {
				_totalFinalDash = ActivePPU_GetFinalDash() + SWVStoreData.shared.GetCharacterAdvantageFinalDash(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalFinalDash += SWVStoreData.shared.GetMountAdvantageFinalDash(GetCurrentMountShortCode());
				}
				if (GetCurrentFlyingPetShortCode() != null) {
					_totalFinalDash += SWVStoreData.shared.GetPetAdvantageFinalDash(GetCurrentFlyingPetShortCode());
				}
				if (GetCurrentRunningPetShortCode() != null) {
					_totalFinalDash += SWVStoreData.shared.GetPetAdvantageFinalDash(GetCurrentRunningPetShortCode());
				}
			}
			return _totalFinalDash;
		}
	}

	private float _totalFinalDashBonus = -1f;
	public float totalFinalDashBonus {
		get {
			if (_totalFinalDashBonus < 0) {
				_totalFinalDashBonus = SWVStoreData.shared.GetCharacterAdvantageFinalDashBonus(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalFinalDashBonus += SWVStoreData.shared.GetMountAdvantageFinalDashBonus(GetCurrentMountShortCode());
				}
				if (GetCurrentFlyingPetShortCode() != null) {
					_totalFinalDashBonus += SWVStoreData.shared.GetPetAdvantageFinalDashBonus(GetCurrentFlyingPetShortCode());
				}
				if (GetCurrentRunningPetShortCode() != null) {
					_totalFinalDashBonus += SWVStoreData.shared.GetPetAdvantageFinalDashBonus(GetCurrentRunningPetShortCode());
				}
			}
			return _totalFinalDashBonus;
		}
	}

	private float _totalStartDashPointsMultiplier = -1f;
	/// <summary>
	/// The point multipliers combine only the character and the mount and are floored at 1, so a
	/// missing multiplier still scales by 1. Example: 0.5 + 0 becomes 1, while 1.5 + 0.5 stays 2.
	/// </summary>
	public float totalStartDashPointsMultiplier {
		get {
			if (_totalStartDashPointsMultiplier < 0) {
				_totalStartDashPointsMultiplier = SWVStoreData.shared.GetCharacterAdvantageStartDashPointMultiplier(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalStartDashPointsMultiplier += SWVStoreData.shared.GetMountAdvantageStartDashPointMultiplier(GetCurrentMountShortCode());
				}
				_totalStartDashPointsMultiplier = Mathf.Max(1f, _totalStartDashPointsMultiplier);
			}
			return _totalStartDashPointsMultiplier;
		}
	}

	private float _totalStartDashBonus = -1f;
	public float totalStartDashBonus {
		get {
			if (_totalStartDashBonus < 0) {
				_totalStartDashBonus = SWVStoreData.shared.GetCharacterAdvantageStartDashBonus(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalStartDashBonus += SWVStoreData.shared.GetMountAdvantageStartDashBonus(GetCurrentMountShortCode());
				}
				if (GetCurrentFlyingPetShortCode() != null) {
					_totalStartDashBonus += SWVStoreData.shared.GetPetAdvantageStartDashBonus(GetCurrentFlyingPetShortCode());
				}
				if (GetCurrentRunningPetShortCode() != null) {
					_totalStartDashBonus += SWVStoreData.shared.GetPetAdvantageStartDashBonus(GetCurrentRunningPetShortCode());
				}
			}
			return _totalStartDashBonus;
		}
	}

	private float _totalEnemyPointsMulti = -1f;
	public float totalEnemyPointsMulti {
		get {
			if (_totalEnemyPointsMulti < 0) {
				_totalEnemyPointsMulti = SWVStoreData.shared.GetCharacterAdvantageEnemyPointsMultiplier(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalEnemyPointsMulti += SWVStoreData.shared.GetMountAdvantageEnemyPointsMultiplier(GetCurrentMountShortCode());
				}
				_totalEnemyPointsMulti = Mathf.Max(1f, _totalEnemyPointsMulti);
			}
			return _totalEnemyPointsMulti;
		}
	}

	private float _totalFlyLevelPointsMulti = -1f;
	public float totalFlyLevelPointsMulti {
		get {
			if (_totalFlyLevelPointsMulti < 0) {
				_totalFlyLevelPointsMulti = SWVStoreData.shared.GetCharacterAdvantageFlyLevelPointMultiplier(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalFlyLevelPointsMulti += SWVStoreData.shared.GetMountAdvantageFlyLevelPointMultiplier(GetCurrentMountShortCode());
				}
				_totalFlyLevelPointsMulti = Mathf.Max(1f, _totalFlyLevelPointsMulti);
			}
			return _totalFlyLevelPointsMulti;
		}
	}

	private int _totalFlyLevelLength = -1;
	public int totalFlyLevelLength {
		get {
			if (_totalFlyLevelLength < 0) {
				_totalFlyLevelLength = SWVStoreData.shared.GetCharacterAdvantageFlyLevelLength(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalFlyLevelLength += SWVStoreData.shared.GetMountAdvantageFlyLevelLength(GetCurrentMountShortCode());
				}
				if (GetCurrentFlyingPetShortCode() != null) {
					_totalFlyLevelLength += SWVStoreData.shared.GetPetAdvantageFlyLevelLength(GetCurrentFlyingPetShortCode());
				}
				if (GetCurrentRunningPetShortCode() != null) {
					_totalFlyLevelLength += SWVStoreData.shared.GetPetAdvantageFlyLevelLength(GetCurrentRunningPetShortCode());
				}
			}
			return _totalFlyLevelLength;
		}
	}

	/// <summary>
	/// Sums GetCharacterAdvantageBabyMulti and GetMountAdvantageBabyMulti, floored at 1.
	/// </summary>
	private float _totalCrownMulti = -1f;
	public float totalCrownMulti {
		get {
			if (_totalCrownMulti < 0) {
				_totalCrownMulti = SWVStoreData.shared.GetCharacterAdvantageBabyMulti(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalCrownMulti += SWVStoreData.shared.GetMountAdvantageBabyMulti(GetCurrentMountShortCode());
				}
				_totalCrownMulti = Mathf.Max(1f, _totalCrownMulti);
			}
			return _totalCrownMulti;
		}
	}

	/// <summary>
	/// Floored at 0, so this cache is filled after the first read even when the raw sum is
	/// negative.
	/// </summary>
	private int _totalCrownPoints = -1;
	public int totalCrownPoints {
		get {
			if (_totalCrownPoints < 0) {
				_totalCrownPoints = SWVStoreData.shared.GetCharacterAdvantageCrownPoints(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalCrownPoints += SWVStoreData.shared.GetMountAdvantageCrownPoints(GetCurrentMountShortCode());
				}
				_totalCrownPoints = Mathf.Max(0, _totalCrownPoints);
			}
			return _totalCrownPoints;
		}
	}

	/// <summary>
	/// The shield count is 1 if the character grants a shield, otherwise 1 if the mount does, else
	/// 0; the two are not added together. The setter overwrites the cached count, and that value
	/// survives ResetDataOnRelay because only a game over resets it.
	/// </summary>
	private int _totalShield = -1;
	public int totalShield {
		get {
			if (_totalShield < 0) {
				_totalShield = 0;
				if (SWVStoreData.shared.GetCharacterAdvantageShield(GetCurrentCharacterShortCode())) {
					_totalShield = 1;
				} else if (GetCurrentMountShortCode() != null && SWVStoreData.shared.GetMountAdvantageShield(GetCurrentMountShortCode())) {
					_totalShield++;
				}
			}
			return _totalShield;
		}
		set {
			_totalShield = value;
		}
	}

	private int _totalEnemyGarlianPointsBonus = -1;
	public int totalEnemyGarlianPointsBonus {
		get {
			if (_totalEnemyGarlianPointsBonus < 0) {
				_totalEnemyGarlianPointsBonus = SWVStoreData.shared.GetCharacterAdvantageEnemyGarlianPointBonus(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalEnemyGarlianPointsBonus += SWVStoreData.shared.GetMountAdvantageEnemyGarlianPointBonus(GetCurrentMountShortCode());
				}
				if (GetCurrentFlyingPetShortCode() != null) {
					_totalEnemyGarlianPointsBonus += SWVStoreData.shared.GetPetAdvantageEnemyGarlianPointBonus(GetCurrentFlyingPetShortCode());
				}
				if (GetCurrentRunningPetShortCode() != null) {
					_totalEnemyGarlianPointsBonus += SWVStoreData.shared.GetPetAdvantageEnemyGarlianPointBonus(GetCurrentRunningPetShortCode());
				}
			}
			return _totalEnemyGarlianPointsBonus;
		}
	}

	private int _totalEnemyBigGarlianPointsBonus = -1;
	public int totalEnemyBigGarlianPointsBonus {
		get {
			if (_totalEnemyBigGarlianPointsBonus < 0) {
				_totalEnemyBigGarlianPointsBonus = SWVStoreData.shared.GetCharacterAdvantageEnemyBigGarlianPointBonus(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalEnemyBigGarlianPointsBonus += SWVStoreData.shared.GetMountAdvantageEnemyBigGarlianPointBonus(GetCurrentMountShortCode());
				}
				if (GetCurrentFlyingPetShortCode() != null) {
					_totalEnemyBigGarlianPointsBonus += SWVStoreData.shared.GetPetAdvantageEnemyBigGarlianPointBonus(GetCurrentFlyingPetShortCode());
				}
				if (GetCurrentRunningPetShortCode() != null) {
					_totalEnemyBigGarlianPointsBonus += SWVStoreData.shared.GetPetAdvantageEnemyBigGarlianPointBonus(GetCurrentRunningPetShortCode());
				}
			}
			return _totalEnemyBigGarlianPointsBonus;
		}
	}

	private int _totalEnemyCloudPointsBonus = -1;
	public int totalEnemyCloudPointsBonus {
		get {
			if (_totalEnemyCloudPointsBonus < 0) {
				_totalEnemyCloudPointsBonus = SWVStoreData.shared.GetCharacterAdvantageEnemyCloudPointBonus(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalEnemyCloudPointsBonus += SWVStoreData.shared.GetMountAdvantageEnemyCloudPointBonus(GetCurrentMountShortCode());
				}
				if (GetCurrentFlyingPetShortCode() != null) {
					_totalEnemyCloudPointsBonus += SWVStoreData.shared.GetPetAdvantageEnemyCloudPointBonus(GetCurrentFlyingPetShortCode());
				}
				if (GetCurrentRunningPetShortCode() != null) {
					_totalEnemyCloudPointsBonus += SWVStoreData.shared.GetPetAdvantageEnemyCloudPointBonus(GetCurrentRunningPetShortCode());
				}
			}
			return _totalEnemyCloudPointsBonus;
		}
	}

	private int _totalEnemySpikePointsBonus = -1;
	public int totalEnemySpikePointsBonus {
		get {
			if (_totalEnemySpikePointsBonus < 0) {
				_totalEnemySpikePointsBonus = SWVStoreData.shared.GetCharacterAdvantageEnemySpikePointBonus(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalEnemySpikePointsBonus += SWVStoreData.shared.GetMountAdvantageEnemySpikePointBonus(GetCurrentMountShortCode());
				}
				if (GetCurrentFlyingPetShortCode() != null) {
					_totalEnemySpikePointsBonus += SWVStoreData.shared.GetPetAdvantageEnemySpikePointBonus(GetCurrentFlyingPetShortCode());
				}
				if (GetCurrentRunningPetShortCode() != null) {
					_totalEnemySpikePointsBonus += SWVStoreData.shared.GetPetAdvantageEnemySpikePointBonus(GetCurrentRunningPetShortCode());
				}
			}
			return _totalEnemySpikePointsBonus;
		}
	}

	private int _totalEnemySkunkPointsBonus = -1;
	public int totalEnemySkunkPointsBonus {
		get {
			if (_totalEnemySkunkPointsBonus < 0) {
				_totalEnemySkunkPointsBonus = SWVStoreData.shared.GetCharacterAdvantageEnemySkunkPointBonus(GetCurrentCharacterShortCode());
				if (GetCurrentMountShortCode() != null) {
					_totalEnemySkunkPointsBonus += SWVStoreData.shared.GetMountAdvantageEnemySkunkPointBonus(GetCurrentMountShortCode());
				}
				if (GetCurrentFlyingPetShortCode() != null) {
					_totalEnemySkunkPointsBonus += SWVStoreData.shared.GetPetAdvantageEnemySkunkPointBonus(GetCurrentFlyingPetShortCode());
				}
				if (GetCurrentRunningPetShortCode() != null) {
					_totalEnemySkunkPointsBonus += SWVStoreData.shared.GetPetAdvantageEnemySkunkPointBonus(GetCurrentRunningPetShortCode());
				}
			}
			return _totalEnemySkunkPointsBonus;
		}
	}

	/// <summary>
	/// Held as an int so that -1 can mean "not computed"; true when the character or the mount
	/// grants it. Like totalShield, it is reset only on game over, so a value set to false during a
	/// run stays false across relays.
	/// </summary>
	private int _flagRessurection = -1;
	public bool flagRessurection {
		get {
			if (_flagRessurection < 0) {
				_flagRessurection = 0;
				if (SWVStoreData.shared.GetCharacterAdvantageRessurection(GetCurrentCharacterShortCode())) {
					_flagRessurection = 1;
				} else if (GetCurrentMountShortCode() != null && SWVStoreData.shared.GetMountAdvantageRessurection(GetCurrentMountShortCode())) {
					_flagRessurection = 1;
				}
			}
			return _flagRessurection > 0 ? true : false;
		}
		set {
			_flagRessurection = value ? 1 : 0;
		}
	}

	/// <summary>
	/// Glide and triple jump follow the same character-or-mount rule, but they have no setter and
	/// are reset on every ResetTotalGetters call.
	/// </summary>
	private int _flagGlide = -1;
	public bool flagGlide {
		get {
			if (_flagGlide < 0) {
				_flagGlide = 0;
				if (SWVStoreData.shared.GetCharacterAdvantageGlide(GetCurrentCharacterShortCode())) {
					_flagGlide = 1;
				} else if (GetCurrentMountShortCode() != null && SWVStoreData.shared.GetMountAdvantageGlide(GetCurrentMountShortCode())) {
					_flagGlide = 1;
				}
			}
			return _flagGlide > 0 ? true : false;
		}
	}

	private int _flagTripleJump = -1;
	public bool flagTripleJump {
		get {
			if (_flagTripleJump < 0) {
				_flagTripleJump = 0;
				if (SWVStoreData.shared.GetCharacterAdvantageTripleJump(GetCurrentCharacterShortCode())) {
					_flagTripleJump = 1;
				} else if (GetCurrentMountShortCode() != null && SWVStoreData.shared.GetMountAdvantageTripleJump(GetCurrentMountShortCode())) {
					_flagTripleJump = 1;
				}
			}
			return _flagTripleJump > 0 ? true : false;
		}
	}
	#endregion
	
	#endregion
	
	
	#region User rank

	/// <summary>
	/// Rebuilds the rank bonus table by summing every rank entry from l0 through the current
	/// UserLevel onto base values, which differ when the game scene runs standalone. Each entry
	/// from l0 to the current level must exist, because each is enumerated without a null check.
	/// Example: at level 2, with l0 coins 5, l1 coins 10 and l2 magnet 0.5, the result has coins 15
	/// and magnet 0.5. Does nothing when the store has no rank data.
	/// </summary>
	public void GenerateUserData() {
		// load data from GameSparks game data and store them locally
		Hashtable htUserRanks = SWVStoreData.shared.GetGameDataAdvantagesUserRank();
		if (htUserRanks == null) {
			return;
		}

		if (htCurUserData == null) {
			htCurUserData = new Hashtable();
		}
		// The table is cleared rather than replaced, so references handed out earlier by
		// curUserData stay valid and see the new values.
		htCurUserData.Clear();

		// base start values;
		if (!SWGM.shared.isGameSceneStandalone) {
			htCurUserData.Add ("coins", 0);
			htCurUserData.Add ("score", 0);
			htCurUserData.Add ("magnet", 0d);
			htCurUserData.Add ("burst", 0d);
			htCurUserData.Add ("giant", 0d);
			htCurUserData.Add ("bridge", 0d);
			htCurUserData.Add ("bchance", 0d);

		} else {
			htCurUserData.Add ("coins", 0);
			htCurUserData.Add ("score", 0);
			htCurUserData.Add ("magnet", 2d);
			htCurUserData.Add ("burst", 2d);
			htCurUserData.Add ("giant", 2d);
			htCurUserData.Add ("bridge", 6d);
			htCurUserData.Add ("bchance", 50d);
		}
		
		// add bonuses for all levels equal and below to users current level
		for (int i=0; i <= UserLevel; i++) {
			string key = "l" + i;
			Hashtable htLevel = (Hashtable)htUserRanks[key];
			foreach (string k2 in htLevel.Keys) {
				if (htCurUserData.Contains(k2)) {
					// coins and score are summed as ints and every other known key as a float.
					// Keys outside the base set are copied as they first appear and summed as
					// floats if they appear again.
					if (k2.Equals("coins") || k2.Equals("score")) {
						int newVal = SWHelper.SafeIntCast(htCurUserData[k2]) + SWHelper.SafeIntCast(htLevel[k2]);
						htCurUserData[k2] = newVal;
					} else {
						float newVal = SWHelper.SafeFloatCast(htCurUserData[k2]) + SWHelper.SafeFloatCast(htLevel[k2]);
						htCurUserData[k2] = newVal;
					}
				} else {
					htCurUserData.Add(k2, htLevel[k2]);
				}
			}
		}
	}
	/// <summary>
	/// Generates the table on first access, but can still return null when no rank data is
	/// available.
	/// </summary>
	public Hashtable curUserData {
		get {
			if (htCurUserData != null) {
				return htCurUserData;
			} else {
				GenerateUserData();
				return htCurUserData;
			}
		}
	}
	/// <summary>
	/// The rank bonus getters read the generated table and return 0 until it exists.
	/// </summary>
	public int curUserScoreBonus {
		get {
			if (htCurUserData != null) {
				return htCurUserData.Contains("score") ? SWHelper.SafeIntCast(htCurUserData["score"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public int curUserCoinsBonus {
		get {
			if (htCurUserData != null) {
				return htCurUserData.Contains("coins") ? SWHelper.SafeIntCast(htCurUserData["coins"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curUserMagnetBonus {
		get {
			if (htCurUserData != null) {
				return htCurUserData.Contains("magnet") ? SWHelper.SafeFloatCast(htCurUserData["magnet"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curUserSpeedburstBonus {
		get {
			if (htCurUserData != null) {
				return htCurUserData.Contains("burst") ? SWHelper.SafeFloatCast(htCurUserData["burst"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curUserGiantBonus {
		get {
			if (htCurUserData != null) {
				return htCurUserData.Contains("giant") ? SWHelper.SafeFloatCast(htCurUserData["giant"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curUserCrownChanceBonus {
		get {
			if (htCurUserData != null) {
				return htCurUserData.Contains("bchance") ? SWHelper.SafeFloatCast(htCurUserData["bchance"]) : 0;
			} else {
				return 0;
			}
		}
	}

	public float curUserBridgeBonus {
		get {
			if (htCurUserData != null) {
				return htCurUserData.Contains("bridge") ? SWHelper.SafeFloatCast(htCurUserData["bridge"]) : 0;
			} else {
				return 0;
			}
		}
	}

	/// <summary>
	/// The localization key is titleUserRank_ followed by the level, and the same key serves as the
	/// fallback text.
	/// </summary>
	public string localizedUserRank {
		get {
			int lvl = UserLevel;
			return Lang.GetText(SWGM.constants.LocDefault, "titleUserRank_"+lvl, "titleUserRank_"+lvl);
		}
	}

	public string getLocalizedUserRank(int level) {
		return Lang.GetText(SWGM.constants.LocDefault, "titleUserRank_"+level, "titleUserRank_"+level);
	}
	#endregion
	
	
	#region DailyLeague
	/// <summary>
	/// Null when no finished contests are stored. The setter replaces the entry through Remove and
	/// Add, storing even a null list, and does nothing without script data.
	/// </summary>
	public ArrayList listDailyLeagueFinishedContests {
		get {
			return (htScriptData != null && htScriptData.ContainsKey("dailyLeagueFinishedContests")) ? (ArrayList)htScriptData["dailyLeagueFinishedContests"] : null;
		}
		set {
			if (htScriptData != null) {
				if (htScriptData.ContainsKey("dailyLeagueFinishedContests")) {
					htScriptData.Remove("dailyLeagueFinishedContests");
				}
				htScriptData.Add("dailyLeagueFinishedContests", value);
			}
		}
	}
	
	/// <summary>
	/// Counts the open contests; htScriptData must exist.
	/// </summary>
	public int numberOpenDailyLeagueContests {
		get {
			if(htScriptData.ContainsKey("dailyLeagueOpenContests")) {
				ArrayList list = (ArrayList)htScriptData["dailyLeagueOpenContests"];
				return list.Count;
			} else {
				return 0;
			}
		}
	}
	
	/// <summary>
	/// Contest ids are stored as doubles, so the long is converted before Contains and Remove,
	/// because a boxed long does not equal a boxed double. Only the first match is removed.
	/// </summary>
	public void RemoveContestFromOpenDailyLeagueList(long id) {
		if(htScriptData.ContainsKey("dailyLeagueOpenContests")) {
			ArrayList list = (ArrayList)htScriptData["dailyLeagueOpenContests"];
			if(list.Contains((double)id)) {
				list.Remove((double)id);
			}
		}
	}
	
	/// <summary>
	/// The matching contest is remembered and removed after the loop, because removing from an
	/// ArrayList while enumerating it makes the enumerator throw.
	/// </summary>
	public void RemoveContestWithIdFromDailyLeagueFinishedContestList(long id) {
		ArrayList list = listDailyLeagueFinishedContests;
		if(list != null) {
			Hashtable contestToBeRemoved = null;
			foreach(Hashtable contest in listDailyLeagueFinishedContests) {
				if(contest.ContainsKey("id") && SWHelper.SafeLongCast(contest["id"]) == id) {
					contestToBeRemoved = contest;
					break;
				}
			}
			
			if(contestToBeRemoved != null) {
				listDailyLeagueFinishedContests.Remove(contestToBeRemoved);
			}					
		} else {
			Debug.LogError("There's no listDailyLeagueFinishedContests!!");
		}		
	}
	#endregion

	#region Characters Data
	/// <summary>
	/// Returns 1 when no chars table exists.
	/// </summary>
	public int GetCharacterCount() {
		if(htScriptData != null && htScriptData.ContainsKey("chars")) {
			Hashtable htChars = (Hashtable)htScriptData["chars"];
			return htChars.Keys.Count;
		} else {
			return 1;
		}
	}

	/// <summary>
	/// Regenerates the bonus table of every owned character, and requires a chars table because it
	/// is enumerated without a check. Only the inner tables change, so enumerating htChars.Keys
	/// stays valid.
	/// </summary>
	public void GenerateCharactersData() {
		Hashtable htChars = (Hashtable)htScriptData["chars"];
		foreach (string charShortCode in htChars.Keys) {
			Hashtable htChar = (Hashtable)htChars[charShortCode];
			GenerateCharacterData(charShortCode, htChar);
		}
	}

	/// <summary>
	/// Rewrites charData in place: the level is kept, everything else is cleared, base values are
	/// added, and then every entry from l0 to that level in the character level-up data is summed
	/// on top. Standalone runs start from non-zero base values, and the level is stored back as a
	/// double. Example: outside standalone, level 1 with l0 magnet 1 and l1 magnet 0.5 gives magnet
	/// 1.5.
	/// </summary>
	public void GenerateCharacterData(string shortCode, Hashtable charData) {
		int level = SWHelper.SafeIntCast(charData["level"]);
		charData.Clear();
		charData.Add("level", (double)level);

		if (!SWGM.shared.isGameSceneStandalone) {
			// base start values;
			charData.Add("coins", 0);
			charData.Add("score", 0);
			charData.Add("magnet", 0d);
			charData.Add("burst", 0d);
			charData.Add("giant", 0d);
			charData.Add("bridge", 0d);
			charData.Add("bchance", 0d);
		} else {
			charData.Add("coins", 0);
			charData.Add("score", 0);
			charData.Add("magnet", 2d);
			charData.Add("burst", 2d);
			charData.Add("giant", 12d);
			charData.Add("bridge", 5d);
			charData.Add("bchance", 50d);
		}
		
		Hashtable htLevelUpChars = SWVStoreData.shared.GetGameDataLevelUpCharacters();
		// Without level-up data, the table keeps only the level and the base values.
		if (htLevelUpChars == null) {
			return;
		}
		
		// add bonuses for all levels equal and below to users current level
		for (int i=0; i <= level; i++) {
			string key = "l" + i;
			Hashtable htLevel = (Hashtable)htLevelUpChars[key];
			foreach (string k2 in htLevel.Keys) {
				if (charData.Contains(k2)) {
					if (k2.Equals("coins") || k2.Equals("score")) {
						int newVal = SWHelper.SafeIntCast(charData[k2]) + SWHelper.SafeIntCast(htLevel[k2]);
						charData[k2] = newVal;
					} else {
						float newVal = SWHelper.SafeFloatCast(charData[k2]) + SWHelper.SafeFloatCast(htLevel[k2]);
						charData[k2] = newVal;
					}
				} else {
					charData.Add(k2, htLevel[k2]);
				}
			}
		}
	}

	/// <summary>
	/// Looks up the current character's table lazily and caches it. The cached object is the one
	/// stored under chars, so regeneration updates it too; returns null when the current code is
	/// not owned.
	/// </summary>
	public Hashtable curCharData {
		get {
			if (htCurCharData != null) {
				return htCurCharData;
			} else {
				string charShortCode = GetCurrentCharacterShortCode();
				Hashtable htChars = (Hashtable)htScriptData["chars"];
				htCurCharData = (Hashtable)htChars[charShortCode];
				return htCurCharData;
			}
		}
	}
	/// <summary>
	/// The character bonus getters return 0 when no current character table is found.
	/// </summary>
	public int curCharacterScoreBonus {
		get {
			if (curCharData != null) {
				return curCharData.Contains("score") ? SWHelper.SafeIntCast(curCharData["score"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public int curCharacterCoinsBonus {
		get {
			if (curCharData != null) {
				return curCharData.Contains("coins") ? SWHelper.SafeIntCast(curCharData["coins"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curCharacterMagnetBonus {
		get {
			if (curCharData != null) {
				return curCharData.Contains("magnet") ? SWHelper.SafeFloatCast(curCharData["magnet"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curCharacterSpeedburstBonus {
		get {
			if (curCharData != null) {
				return curCharData.Contains("burst") ? SWHelper.SafeFloatCast(curCharData["burst"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curCharacterGiantBonus {
		get {
			if (curCharData != null) {
				return curCharData.Contains("giant") ? SWHelper.SafeFloatCast(curCharData["giant"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curCharacterBabyChanceBonus {
		get {
			if (curCharData != null) {
				return curCharData.Contains("bchance") ? SWHelper.SafeFloatCast(curCharData["bchance"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curCharacterBridgeBonus {
		get {
			if (curCharData != null) {
				return curCharData.Contains("bridge") ? SWHelper.SafeFloatCast(curCharData["bridge"]) : 0;
			} else {
				return 0;
			}
		}
	}

	/// <summary>
	/// Reads the cost from the next level's entry, so that entry must exist. Example: at level 4 it
	/// reads l5.cost.
	/// </summary>
	public int GetCurrentCharacterLevelUpCost() {
		int lvl = GetCharacterLevel();
		Hashtable htLevelUp = SWVStoreData.shared.GetGameDataLevelUpCharacters();

		string key = "l" + (lvl + 1);
		Hashtable htLvlData = (Hashtable)htLevelUp[key];
		
		int cost = SWHelper.SafeIntCast(htLvlData["cost"]);
		return cost;
	}
	#endregion
	

	#region Mounts Data
	/// <summary>
	/// Unlike the character pass, a missing mounts table is tolerated here.
	/// </summary>
	public void GenerateMountsData() {
		if (htScriptData.Contains("mounts")) {
			Hashtable htMounts = (Hashtable)htScriptData["mounts"];
			foreach (string mountShortCode in htMounts.Keys) {
				Hashtable htMount = (Hashtable)htMounts[mountShortCode];
				GenerateMountData(mountShortCode, htMount);
			}
		}
	}

	/// <summary>
	/// Does the same in-place rebuild as GenerateCharacterData, using the mount level-up data and
	/// with no standalone base variant.
	/// </summary>
	public void GenerateMountData(string shortCode, Hashtable mountData) {
		int level = SWHelper.SafeIntCast(mountData["level"]);
		mountData.Clear();
		mountData.Add("level", (double)level);

		// base start values;
		mountData.Add ("coins", 0);
		mountData.Add ("score", 0);
		mountData.Add ("magnet", 0d);
		mountData.Add ("burst", 0d);
		mountData.Add ("giant", 0d);
		mountData.Add ("bridge", 0d);
		mountData.Add ("bchance", 0);
		
		Hashtable htLevelUpMounts = SWVStoreData.shared.GetGameDataLevelUpMounts();
		SWDebug.Log("Level:"+level);		
		if (htLevelUpMounts == null) {
			return;
		}
		
		// add bonuses for all levels equal and below to users current level
		for (int i=0; i <= level; i++) {
			string key = "l" + i;
			Hashtable htLevel = (Hashtable)htLevelUpMounts[key];
			foreach (string k2 in htLevel.Keys) {
				if (mountData.Contains(k2)) {
					if (k2.Equals("coins") || k2.Equals("score")) {
						int newVal = SWHelper.SafeIntCast(mountData[k2]) + SWHelper.SafeIntCast(htLevel[k2]);
						mountData[k2] = newVal;
					} else {
						float newVal = SWHelper.SafeFloatCast(mountData[k2]) + SWHelper.SafeFloatCast(htLevel[k2]);
						mountData[k2] = newVal;
					}
				} else {
					mountData.Add(k2, htLevel[k2]);
				}
			}
		}
	}

	/// <summary>
	/// Caches the current mount's table lazily and returns null when no mount is selected. A
	/// selected mount that is missing from the owned table also yields null, so the next read looks
	/// it up again.
	/// </summary>
	public Hashtable curMountData {
		get {
			if (htCurMountData != null) {
				return htCurMountData;
			} else {
				string mountShortCode = GetCurrentMountShortCode();
				if (mountShortCode != null) {
					Hashtable htMounts = (Hashtable)htScriptData["mounts"];
					htCurMountData = (Hashtable)htMounts[mountShortCode];
					return htCurMountData;
				} else {
					htCurMountData = null;
					return null;
				}
			}
		}
	}
	public int curMountScoreBonus {
		get {
			if (curMountData != null) {
				return curMountData.Contains("score") ? SWHelper.SafeIntCast(curMountData["score"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public int curMountCoinsBonus {
		get {
			if (curMountData != null) {
				return curMountData.Contains("coins") ? SWHelper.SafeIntCast(curMountData["coins"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curMountMagnetBonus {
		get {
			if (curMountData != null) {
				return curMountData.Contains("magnet") ? SWHelper.SafeFloatCast(curMountData["magnet"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curMountSpeedburstBonus {
		get {
			if (curMountData != null) {
				return curMountData.Contains("burst") ? SWHelper.SafeFloatCast(curMountData["burst"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curMountBridgeBonus {
		get {
			if (curMountData != null) {
				return curMountData.Contains("bridge") ? SWHelper.SafeFloatCast(curMountData["bridge"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curMountGiantBonus {
		get {
			if (curMountData != null) {
				return curMountData.Contains("giant") ? SWHelper.SafeFloatCast(curMountData["giant"]) : 0;
			} else {
				return 0;
			}
		}
	}
	public float curMountBabyChanceBonus {
		get {
			if (curMountData != null) {
				return curMountData.Contains("bchance") ? SWHelper.SafeFloatCast(curMountData["bchance"]) : 0;
			} else {
				return 0;
			}
		}
	}
	/// <summary>
	/// Returns the next-level cost for the current mount, so the successor of the current level
	/// must exist in the data. Example: level 2 reads l3.cost.
	/// </summary>
	public int GetCurrentMountLevelUpCost() {
		int lvl = GetMountLevel();
		Hashtable htLevelUp = SWVStoreData.shared.GetGameDataLevelUpMounts();
		
		string key = "l" + (lvl + 1);
		Hashtable htLvlData = (Hashtable)htLevelUp[key];
		
		int cost = SWHelper.SafeIntCast(htLvlData["cost"]);
		return cost;
	}
	#endregion


	#region Pets
	/// <summary>
	/// The second pet slot counts as owned when its virtual good count is above 0.
	/// </summary>
	public bool HasSecondPetSlot() {
		return GetVirtualItemCount(SWGM.constants.scPropertySecondPet) > 0 ? true : false;
	}

	/// <summary>
	/// Returns 0 when virtualGoods or the entry is missing; htAccountDetails must exist.
	/// </summary>
	public int GetVirtualItemCount(string shortCode) {
		Hashtable htVirtualGoods = (Hashtable)htAccountDetails["virtualGoods"];
		if (htVirtualGoods != null) {
			if (htVirtualGoods.ContainsKey(shortCode)) {
				return SWHelper.SafeIntCast(htVirtualGoods[shortCode]);
			} else {
				return 0;
			}
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Sums the counts of all virtual goods whose key starts with the prefix. For CHAR, one more is
	/// added for the default character, which is not held as a virtual good. Example: CHAR02 1 and
	/// CHAR05 1 give 3.
	/// </summary>
	public int GetVirtualItemCountForItemsStartingWith(string shortCodePrefix) {
		Hashtable htVirtualGoods = (Hashtable)htAccountDetails["virtualGoods"];
		int charCount = 0;

		if (htVirtualGoods != null) {
			foreach (string key in htVirtualGoods.Keys) {
				if (key.StartsWith(shortCodePrefix)) {
					charCount += SWHelper.SafeIntCast(htVirtualGoods[key]);
				}
			}
		}

		// because charCount doesn't contain the default character:
		if (shortCodePrefix.Equals("CHAR")) {
			charCount++;
		}

		return charCount;
	}
	#endregion

	#region Missions
	/// <summary>
	/// Returns the raw dailyMission table from the script data, or null.
	/// </summary>
	public Hashtable GetCurrentDailyMission() {
		if (htScriptData.ContainsKey("dailyMission")) {
			return (Hashtable)htScriptData["dailyMission"];
		} else {
			return null;
		}
	}

	/// <summary>
	/// True only when the mission exists and its finished flag is the boolean true.
	/// </summary>
	public bool currentDailyMissionFinished {
		get {
			Hashtable htDailyMission = GetCurrentDailyMission();
			if (htDailyMission != null && htDailyMission.ContainsKey("finished") && (bool)htDailyMission["finished"]) {
				return true;
			} else {
				return false;
			}
		}
	}
	#endregion

	#region Game Over
	/// <summary>
	/// Clears the run's power-up data and every cached total, including shield and resurrection,
	/// and resets three temporary values in SWGM.
	/// </summary>
	public void ResetDataOnGameOver() {
		htPPUData = null;
		ResetTotalGetters(true);
		
		SWGM.shared.SetTemporaryValue("lvldatShortcode2", null);
		SWGM.shared.SetTemporaryValue("abMain2", null);
		SWGM.shared.SetTemporaryValue("abFly2", null);
	}

	/// <summary>
	/// ResetAdvantageData and ResetDataOnRelay behave the same: every cache except shield and
	/// resurrection is cleared.
	/// </summary>
	public void ResetAdvantageData() {
		ResetTotalGetters(false);
	}

	public void ResetDataOnRelay() {
		ResetTotalGetters(false);
	}

	/// <summary>
	/// Restoring the -1 sentinel makes the next read recompute from the current loadout. isGameOver
	/// decides whether shield and resurrection, which can be changed during a run through their
	/// setters, are recomputed as well.
	/// </summary>
	private void ResetTotalGetters(bool isGameOver) {
		_totalStartDash = -1f;
		_totalFinalDash = -1f;
		_totalFinalDashBonus = -1f;
		_totalStartDashBonus = -1f;
		_totalEnemyPointsMulti = -1f;
		_totalStartDashPointsMultiplier = -1f;
		_totalFlyLevelPointsMulti = -1f;
		_totalFlyLevelLength = -1;
		_totalEnemyGarlianPointsBonus = -1;
		_totalEnemyBigGarlianPointsBonus = -1;
		_totalEnemyCloudPointsBonus = -1;
		_totalEnemySpikePointsBonus = -1;
		_totalEnemySkunkPointsBonus = -1;
		if (isGameOver) {
			_flagRessurection = -1;
			_totalShield = -1;
		}
		_flagGlide = -1;
		_flagTripleJump = -1;
		_totalCrownMulti = -1f;
		_totalCrownPoints = -1;
	}
	#endregion


	#region Active Power Up Data
	/// <summary>
	/// Stores the run's power-up data and immediately adds the advantage shield count to it.
	/// Calling it twice with the same table adds totalShield twice.
	/// </summary>
	public void SetActivePPUData(Hashtable data) {
		htPPUData = data;
		ActivePPU_SetShield();
	}

	/// <summary>
	/// True when any of start dash, final dash, shield or a used relay is above 0.
	/// </summary>
	public bool ActivePPU_areActive() {
		if(htPPUData == null) {
			return false;
		}

		if (htPPUData.ContainsKey("sDash") && SWHelper.SafeFloatCast(htPPUData["sDash"]) > 0f) {
			return true;
		}
		if (htPPUData.ContainsKey("fDash") && SWHelper.SafeFloatCast(htPPUData["fDash"]) > 0f) {
			return true;
		}
		if (htPPUData.ContainsKey("shield") && SWHelper.SafeIntCast(htPPUData["shield"]) > 0) {
			return true;
		}
		if (htPPUData.ContainsKey("relayUsed") && SWHelper.SafeIntCast(htPPUData["relayUsed"]) > 0) {
			return true;
		}
		return false;
	}
	public float ActivePPU_GetStartDash () {
		return htPPUData != null ? (htPPUData.ContainsKey("sDash") ? SWHelper.SafeFloatCast(htPPUData["sDash"]) : 0f) : 0f;
	}
	public float ActivePPU_GetFinalDash () {
		return htPPUData != null ? (htPPUData.ContainsKey("fDash") ? SWHelper.SafeFloatCast(htPPUData["fDash"]) : 0f) : 0f;
	}
	/// <summary>
	/// Reads the shield count as an int and returns it as a float, or 0 without data.
	/// </summary>
	public float ActivePPU_GetShield () {
		return htPPUData != null ? (htPPUData.ContainsKey("shield") ? SWHelper.SafeIntCast(htPPUData["shield"]) : 0f) : 0f;
	}
	/// <summary>
	/// Decrements the stored count with no lower bound and writes it back as a double. Example: 1
	/// becomes 0, and then -1 if used again.
	/// </summary>
	public void ActivePPU_UseShield() {
		if(htPPUData != null && htPPUData.ContainsKey("shield")) {
			int count = SWHelper.SafeIntCast(htPPUData["shield"]);
			count--;
			htPPUData["shield"] = (double)count;
		}
	}
	
	/// <summary>
	/// Adds totalShield to the power-up shield count, creating the key at 0 when it is missing.
	/// Example: 2 purchased shields plus a character shield give 3.
	/// </summary>
	public void ActivePPU_SetShield() {
		if (htPPUData != null) {
			if(!htPPUData.ContainsKey("shield")) {
				htPPUData.Add("shield", 0d);
			}

			int shieldCount = SWHelper.SafeIntCast(htPPUData["shield"]);
			shieldCount += totalShield;
			htPPUData["shield"] = (double)shieldCount;
		}
	}

	/// <summary>
	/// Overwrites the shield count, creating the power-up table if none exists.
	/// </summary>
	public void ActivePPU_SetShield(int amount) {
		if (htPPUData == null) {
			htPPUData = new Hashtable();
		}
		if (!htPPUData.ContainsKey("shield")) {
			htPPUData.Add("shield", (double)amount);
		} else {
			htPPUData["shield"] = (double)amount;
		}
	}
	
	public string ActivePPU_GetRelayCharacter () {
		return htPPUData != null ? (htPPUData.ContainsKey("scRelay") ? (string)htPPUData["scRelay"] : null) : null;
	}
	/// <summary>
	/// Consumes the relay by removing scRelay, so ActivePPU_GetRelayCharacter returns null. It also
	/// records relayUsed, which keeps ActivePPU_areActive true.
	/// </summary>
	public void ActivePPU_UseRelayCharacter() {
		if(htPPUData != null && htPPUData.ContainsKey("scRelay")) {
			htPPUData.Remove("scRelay");
			htPPUData.Add("relayUsed", 1);
		}
	}
	#endregion


	#region Active PowerUps
	/// <summary>
	/// Maps power-up short codes to selected flags. A false entry is kept rather than removed, and
	/// IsPPUActiveInList and the cost methods skip it.
	/// </summary>
	public void ActivatePPU(string shortCodePPU, bool activate) {
		if (_htActivePPUs == null) {
			_htActivePPUs = new Hashtable();
		}
		if (_htActivePPUs.ContainsKey(shortCodePPU)) {
			_htActivePPUs[shortCodePPU] = activate;
		} else {
			_htActivePPUs.Add(shortCodePPU, activate);
		}
	}

	public Hashtable activePPUs {
		get {
			return _htActivePPUs;
		}
		set {
			_htActivePPUs = value;
		}
	}

	public bool IsPPUActiveInList(string shortCode) {
		if (_htActivePPUs != null && _htActivePPUs.ContainsKey(shortCode)) {
			return (bool)_htActivePPUs[shortCode];
		} else {
			return false;
		}
	}

	/// <summary>
	/// Replaces the selection with scriptData.activePPUs from a response and keeps the previous
	/// selection when that key is absent. When present, scriptData must be non-null.
	/// </summary>
	public void SetActivePPUs(Hashtable gsRetval) {
		if (gsRetval.ContainsKey("scriptData")) {
			Hashtable scriptData = (Hashtable)gsRetval["scriptData"];
			if (scriptData.ContainsKey("activePPUs")) {
				_htActivePPUs = (Hashtable)scriptData["activePPUs"];
			}
		}
	}

	/// <summary>
	/// Sums currency1Cost only for selected power-ups whose held count is 0 or less. Example: two
	/// are selected, one is owned and the other costs 300, giving 300.
	/// </summary>
	public int GetActivePPUCurrency1Cost() {
		int cost = 0;
		if (activePPUs == null) {
			return 0;
		}
		foreach (string shortCodePPU in activePPUs.Keys) {
			if ((bool)activePPUs[shortCodePPU] && GetVirtualItemCount(shortCodePPU) <= 0) {
				cost += SWHelper.SafeIntCast(SWVStoreData.shared.GetPPUData(shortCodePPU)["currency1Cost"]);
			}
		}
		return cost;
	}
	/// <summary>
	/// Applies the same rule to currency2Cost.
	/// </summary>
	public int GetActivePPUCurrency2Cost() {
		int cost = 0;
		if (activePPUs == null) {
			return 0;
		}
		foreach (string shortCodePPU in activePPUs.Keys) {
			if ((bool)activePPUs[shortCodePPU] && GetVirtualItemCount(shortCodePPU) <= 0) {
				cost += SWHelper.SafeIntCast(SWVStoreData.shared.GetPPUData(shortCodePPU)["currency2Cost"]);
			}
		}
		return cost;
	}
	#endregion


	#region Flight Mode Bonus For Ends
	/// <summary>
	/// Stores gdFlightModeBonus from a response and keeps the earlier data when that key is
	/// missing.
	/// </summary>
	public void SetFlightModeBonus(Hashtable response) {
		if (response.ContainsKey("scriptData")) {
			Hashtable scriptData = (Hashtable)response["scriptData"];
			if (scriptData.ContainsKey("gdFlightModeBonus")) {
				htFlightModeBonus = (Hashtable)scriptData["gdFlightModeBonus"];
			}
		}
	}

	/// <summary>
	/// Coin group multiplier, which is 1 when no data is loaded.
	/// </summary>
	public int GetFlightModeCoinGroupBonus() {
		if (htFlightModeBonus != null && htFlightModeBonus.ContainsKey("cgMulti")) {
			return SWHelper.SafeIntCast(htFlightModeBonus["cgMulti"]);
		} else {
			return 1;
		}
	}

	/// <summary>
	/// Picks the first threshold in the percent list that percent reaches, so the best tier wins
	/// only if the list runs from highest to lowest. The same index selects the multiplier, the
	/// praise text and the stars, which are 3 minus the index. Example: with percent [90, 70, 50]
	/// and multi [2, 1.5, 1], a percent of 75 and 100 points match index 1, giving a bonus of 150
	/// and 2 stars. Returns -1 with the ref values untouched when no threshold is met, and
	/// htFlightModeBonus must be loaded.
	/// </summary>
	public int GetFlightModeBonus(int percent, int points, ref string praiseMessage, ref int countStars) {
		ArrayList percentList = (ArrayList)htFlightModeBonus["percent"];
		if (percentList == null) {
			Debug.LogError("Error: percentList is null!!!");
			return 0;
		}
		for (int i = 0; i < percentList.Count; i++) {
			if (percent >= SWHelper.SafeIntCast(percentList[i])) {
				ArrayList multiList = (ArrayList)htFlightModeBonus["multi"];
				float multi = SWHelper.SafeFloatCast(multiList[i]);
				int bonus = Mathf.CeilToInt(multi * points);

				ArrayList praiseList = (ArrayList)htFlightModeBonus["praise"];
				praiseMessage = SWHelper.SafeStringCast(praiseList[i]);
				countStars = 3 - i;
				
				return bonus;
			}
		}
		return -1;
	}
	#endregion


	#region Missions
	/// <summary>
	/// Applies mission state from a response. Active missions replace the stored set and raise an
	/// event, each finished mission shows a localized completion message, and new mission codes are
	/// stored and used to flag matching active missions with isNew. The flagging also runs with the
	/// previous lists when the response lacks them.
	/// </summary>
	public void UpdateActiveMissions(Hashtable gamesparksResponse) {
		if (gamesparksResponse != null && gamesparksResponse.ContainsKey("scriptData")) {
			Hashtable scriptData = (Hashtable)gamesparksResponse["scriptData"];

			if (scriptData != null && scriptData.ContainsKey("activeMissions")) {
				htActiveMissions = (Hashtable)scriptData["activeMissions"];
				SWGM.shared.RaiseEvent_UpdateActiveEvents();
			}

			if (scriptData != null && scriptData.ContainsKey("finishedMissions")) {
				ArrayList finishedMissions = (ArrayList)scriptData["finishedMissions"];
				foreach (Hashtable htFinishedMission in finishedMissions) {
					string rank = SWHelper.SafeStringCast(htFinishedMission["rank"]);
					// #title# is replaced by the mission's localized title.
					string unformattedMessage = "mission completed:#title#";
					Hashtable htReplacements = new Hashtable();
					htReplacements.Add("#title#", ActiveMissionElementController.GetLocalizedMissionTitleString(htFinishedMission));
					htReplacements.Add("#rank#", rank);
					string str = SWHelper.GetLocalizedPlaceholderExchangedString(unformattedMessage, htReplacements);
					MessageDisplayController.SetMessage(str);
				}
			}

			if (scriptData != null && scriptData.ContainsKey("newMissions")) {
				listNewMissions = (ArrayList)scriptData["newMissions"];
			}

			// isNew is added only once per mission, so repeated responses do not stack it;
			// ActiveMissionsRankCompare reads this flag.
			if (htActiveMissions != null && listNewMissions != null) {
				foreach (string shortCode in listNewMissions) {
					if (htActiveMissions.ContainsKey(shortCode)) {
						Hashtable htActiveMission = (Hashtable)htActiveMissions[shortCode];
						if (!htActiveMission.ContainsKey("isNew")) {
							htActiveMission.Add("isNew", true);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Active missions must have been received first.
	/// </summary>
	public Hashtable GetActiveMissionData(string missionId) {
		if (htActiveMissions.ContainsKey(missionId)) {
			return (Hashtable)htActiveMissions[missionId];
		} else {
			return null;
		}
	}

	public Hashtable GetActiveMissions() {
		return htActiveMissions;
	}

	/// <summary>
	/// Counts the missions carrying a claim key, whatever its value.
	/// </summary>
	public int GetActiveMissionsClaimCount () {
		if (htActiveMissions == null) {
			return 0;
		} else {
			int count = 0;
			foreach (Hashtable activeMissionData in htActiveMissions.Values) {
				if (activeMissionData.ContainsKey("claim")) {
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Sorts mission short codes rather than mission tables; the comparer looks each code up in the
	/// shared instance's active missions.
	/// </summary>
	public ArrayList GetSortedActiveMissionsArrayList() {
		ArrayList listSorted = new ArrayList(htActiveMissions.Keys);
		listSorted.Sort(new ActiveMissionsRankCompare());
		return listSorted;
	}

	/// <summary>
	/// Orders leaderboard rows by integer score, highest first; rows without a score count as 0.
	/// </summary>
	private class LeaderboardScoreCompare : IComparer {

		public LeaderboardScoreCompare() {
		}

		public int Compare(object x, object y) {
			Hashtable h1 = (Hashtable)x;
			Hashtable h2 = (Hashtable)y;

			int xScore = h1.Contains("score") ? SWHelper.SafeIntCast(h1["score"]) : 0;
			int yScore = h2.Contains("score") ? SWHelper.SafeIntCast(h2["score"]) : 0;

			return (xScore > yScore) ? -1 : ((xScore == yScore) ? 0 : 1);
		}
	}

	/// <summary>
	/// Weights each mission as its rank plus 100 when claimable, or plus 10 when new, and sorts by
	/// weight, highest first. Example: rank 2 with a claim weighs 102 and comes before rank 5
	/// marked new, which weighs 15.
	/// </summary>
	private class ActiveMissionsRankCompare : IComparer {
		
		public ActiveMissionsRankCompare() {
		}
		
		public int Compare(object x, object y) {
			Hashtable h1 = (Hashtable)SWUserData.shared.GetActiveMissions()[SWHelper.SafeStringCast(x)];
			Hashtable h2 = (Hashtable)SWUserData.shared.GetActiveMissions()[SWHelper.SafeStringCast(y)];
			
			int xWeight = h1.Contains("rank") ? SWHelper.SafeIntCast(h1["rank"]) : 0;
			if (h1.ContainsKey("claim")) {
				xWeight += 100;
			} else if (h1.ContainsKey("isNew")) {
				xWeight += 10;
			}
			
			int yWeight = h2.Contains("rank") ? SWHelper.SafeIntCast(h2["rank"]) : 0;
			if (h2.ContainsKey("claim")) {
				yWeight += 100;
			} else if (h2.ContainsKey("isNew")) {
				yWeight += 10;
			}
			
			return (xWeight > yWeight) ? -1 : ((xWeight == yWeight) ? 0 : 1);
		}
	}
	#endregion

	#region Tutorial
	/// <summary>
	/// The progress table is kept by reference; SetTutorialStep requires it to be set first.
	/// </summary>
	public void SetTutorialProgress(Hashtable htTutorialProgress) {
		_htTutorialProgress = htTutorialProgress;
	}
	public Hashtable GetTutorialProgress() {
		return _htTutorialProgress;
	}

	public void SetTutorialStep(string step) {
		if (_htTutorialProgress.ContainsKey("tutorialStep")) {
			_htTutorialProgress["tutorialStep"] = step;
		} else {
			_htTutorialProgress.Add("tutorialStep", step);
		}
	}

	/// <summary>
	/// Adds an id to finishedIds only once, and does nothing when the progress table or its
	/// finishedIds list is missing.
	/// </summary>
	public void AddTutorialFinishedId(string id) {
		if (id == null) {
			UnityEngine.Debug.LogError("AddTutorialFinishedId: id is null!!");
			return;
		}

		if (_htTutorialProgress != null && _htTutorialProgress.ContainsKey("finishedIds")) {
			ArrayList LIFinished = (ArrayList)_htTutorialProgress["finishedIds"];
			if (!LIFinished.Contains(id)) {
				LIFinished.Add(id);
			}
		}
	}

	#endregion
	
	#region Buffs
	/// <summary>
	/// Replaces the active buffs table when the response carries one, then raises the buff update
	/// event.
	/// </summary>
	public void UpdateActiveBuffs(Hashtable gamesparksResponse) {
		if (gamesparksResponse != null && gamesparksResponse.ContainsKey("scriptData")) {
			Hashtable scriptData = (Hashtable)gamesparksResponse["scriptData"];
			
			if (scriptData != null && scriptData.ContainsKey("activeBuffs")) {
				htActiveBuffs = (Hashtable)scriptData["activeBuffs"];
				SWGM.shared.RaiseEvent_UpdateBuffs();
			}
		}
	}

	/// <summary>
	/// Counts tRem down by the frame time in milliseconds and clamps it at 0, so it must run once
	/// per frame. Example: a deltaTime of 0.016 subtracts 16.
	/// </summary>
	public void UpdateActiveBuffTimers () {
		if (htActiveBuffs != null) {
			foreach (Hashtable data in htActiveBuffs.Values) {
				if (data.ContainsKey("tRem")) {
					data["tRem"] = Mathf.Max(0, SWHelper.SafeIntCast(data["tRem"]) - (int)(Time.deltaTime * 1000f));
				}
			}
		}
	}

	public void DeleteActiveBuff (string shortCode) {
		if (htActiveBuffs != null && shortCode != null && htActiveBuffs.ContainsKey(shortCode)) {
			htActiveBuffs.Remove(shortCode);
		}
	}

	/// <summary>
	/// Sums the named advantage across all active buffs using store data, and each active buff must
	/// have store data. Remaining time is not checked here, so buffs at 0 still count until they
	/// are deleted.
	/// </summary>
	public float GetValueForBuffAdvantage(string advantageName) {
		float value = 0;
		if (htActiveBuffs != null) {
			foreach (string buffShortCode in htActiveBuffs.Keys) {
				Hashtable htBuffData = SWVStoreData.shared.GetBuffData(buffShortCode);
				if (htBuffData.ContainsKey("advantages")) {
					Hashtable htAdvantages = (Hashtable)htBuffData["advantages"];
					if (htAdvantages.ContainsKey(advantageName)) {
						value += SWHelper.SafeFloatCast(htAdvantages[advantageName]);
					}
				}
			}
		}
		return value;
	}

	public int GetActiveBuffRemainingTime(string shortCode) {
		if (htActiveBuffs != null && shortCode != null) {
			if (htActiveBuffs.ContainsKey(shortCode)) {
				Hashtable htBuff = (Hashtable)htActiveBuffs[shortCode];
				if (htBuff != null && htBuff.ContainsKey("tRem")) {
					return SWHelper.SafeIntCast(htBuff["tRem"]);
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Returns the first active buff that has the advantage. Hashtable enumeration order is
	/// unspecified, so with several matches any one of them may be returned.
	/// </summary>
	public string GetActiveBuffForAdvantage(string advantageName) {
		if (htActiveBuffs != null) {
			foreach (string buffShortCode in htActiveBuffs.Keys) {
				Hashtable htBuffData = SWVStoreData.shared.GetBuffData(buffShortCode);
				if (htBuffData.ContainsKey("advantages")) {
					Hashtable htAdvantages = (Hashtable)htBuffData["advantages"];
					if (htAdvantages.ContainsKey(advantageName)) {
						return buffShortCode;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the longest remaining time among running buffs that have advantageLock set and share
	/// at least one advantage with the given buff, or 0 when none lock it. The inner break stops at
	/// the first shared key, because one match is enough.
	/// </summary>
	public int GetLockedTimeForBuff(string shortCode) {
		Hashtable htSelf = SWVStoreData.shared.GetBuffData(shortCode);
		if (!htSelf.ContainsKey("advantages")) {
			return 0;
		}
		Hashtable htSelfAdvs = (Hashtable)htSelf["advantages"];

		int found = 0;
		if (htActiveBuffs != null) {
			foreach (string buffShortCode in htActiveBuffs.Keys) {
				int remTime = GetActiveBuffRemainingTime(buffShortCode);
				if (remTime > 0) {
					Hashtable htActive = SWVStoreData.shared.GetBuffData(buffShortCode);
					if (htActive != null) {
						if (htActive.ContainsKey("advantageLock") && (bool)htActive["advantageLock"]) {
							if (htActive.ContainsKey("advantages")) {
								Hashtable htActiveAdvs = (Hashtable)htActive["advantages"];
								
								foreach (string key2 in htSelfAdvs.Keys) {
									if (htActiveAdvs.ContainsKey(key2)) {
										if (remTime > found) { // choose longest
											found = remTime;
										}
										break;
									}
								}
							}
						}
					}
				}
			}
		}

		return found;
	}
	#endregion

}
