/*
 * Holds the game's process-wide state in one lazily created instance reached through shared. On
 * first access, shared fills fixed lookup tables for coins, power-ups, crowns and running pets.
 * While playing, it also deletes the options file when the saved version number differs from
 * saveVersion. Server payloads flow in through the Set methods, which copy only the keys present
 * into the shared Constants object or into static fields of EventItemController. Scene objects are
 * searched for on first use and cached until ResetShortcuts clears them. Credentials and options
 * are stored as tagged entries of one encrypted ES2 file, and view refreshes go out through static
 * events fired by the RaiseEvent methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DarkTonic.MasterAudio;

using UnityEngine;

public class SWGM
{
	public bool noAssetBundles = false;
	/// <summary>
	/// The single instance: set by the private constructor and returned by shared.
	/// </summary>
	private static SWGM _SWGM = null;
	/// <summary>
	/// Every persisted option lives in this one file under its own "?tag=" suffix, so deleting the
	/// file at startup wipes all options at once.
	/// </summary>
	private string es2optionsPath = "options.opt";
	/// <summary>
	/// Cached scene lookups, filled on first property access and emptied by ResetShortcuts.
	/// </summary>
	private playerController _pc = null;
	private GameSceneController _gsc = null;
	private StartSceneController _ssc = null;
	private LevelGenerator _lg = null;
	private TransitionSceneController _tsc = null;
	private PatternLayerController _plc = null;
	private GameObject _tempContainer;
	private GameObject _gameLayer;
	private Camera _mainCamera;
	private tk2dCamera _guiCamera;

	public Hashtable htRunningPets;
	public Hashtable htCoinSpriteNames;

	public Hashtable htPowerUpSpriteNames;
	/// <summary>
	/// Filled by createDataHashTables, from a worth of 1 for Bronze_1 rising by one per step to 8
	/// for Rainbow_2.
	/// </summary>
	public Hashtable htCoinValues; //siehe coinType
	public Hashtable htCrownValue;
	public Hashtable htCurLevel;
	public Hashtable htCurLevel2;
	public Hashtable htGameResults;
	public long storedMapDistance;
	public long storedMapBuffedMeters;

	public string username;
	public string userId;
	public string password;
	public bool isGameSceneStandalone = true;
	public string levelShortCode = "LEVEL_MAIN01";
	/// <summary>
	/// Compared with the "SV" PlayerPrefs value on the first access to shared; raising it makes the
	/// next start delete the options file once.
	/// </summary>
	public static int saveVersion = 1;
	private ES2Settings _es2Settings = null;
	/// <summary>
	/// Compared against serverClientVersion by isClientVersionUpToDate, and used as the base of the
	/// GA build label.
	/// </summary>
	public string clientVersion = "1.3.5";
	public string serverClientVersion = null;
	public bool isLowSpecsVersion = false;

	public GameAction gameActionOnStart = GameAction.none;
	public bool ShowStoreViewOnStart = false;
	public float timeLastGameFriendsListUpdate;

	/// <summary>
	/// Static events shared by all subscribers; each is fired only through its RaiseEvent method
	/// below.
	/// </summary>
	public static event UpdateCurrenciesHandler On_UpdateCurrencies;
	public delegate void UpdateCurrenciesHandler();
	public static event UpdateMountViewsHandler On_UpdateMountViews;
	public delegate void UpdateMountViewsHandler();
	public static event UpdateCharacterViewsHandler On_UpdateCharacterViews;
	public delegate void UpdateCharacterViewsHandler();
	public static event UpdatePetViewsHandler On_UpdatePetViews;
	public delegate void UpdatePetViewsHandler();
	public static event UpdateStatsValues On_UpdateStatsValues;
	public delegate void UpdateStatsValues();
	public static event UpdatePurchasablePowerUpShop On_UpdatePurchasablePowerUpShop;
	public delegate void UpdatePurchasablePowerUpShop();
	public static event UpdateBuffHandler On_UpdateBuffs;
	public delegate void UpdateBuffHandler();
	public static event UpdateActiveMissionsHandler On_UpdateActiveMissions;
	public delegate void UpdateActiveMissionsHandler();
	public static event UpdateRemainingRewardedVideos On_UpdateRemainingRewardedVideos;
	public delegate void UpdateRemainingRewardedVideos();
	public static event UpdateOwnCountryFlag On_UpdateOwnCountryFlag;
	public delegate void UpdateOwnCountryFlag();

	public GameScene gameScene = GameScene.StartScene;

	private static Constants _constants = null;

	/// <summary>
	/// Created on first read, so the setter methods below can write into it before any other code
	/// has touched it.
	/// </summary>
	public static Constants constants
	{
		get
		{
			if (_constants == null)
			{
				_constants = new Constants();
			}
			return _constants;
		}
	}

	/// <summary>
	/// A key is applied only when present, so a partial payload leaves the other constants at their
	/// earlier or default values. Values go through SWHelper's cast helpers rather than direct
	/// casts.
	/// </summary>
	public void SetConstantsMisc(Hashtable htData)
	{
		if (htData.ContainsKey("maxFriendPoints")) constants.maxFriendpointsForPresent = SWHelper.SafeIntCast(htData["maxFriendPoints"]);
		if (htData.ContainsKey("maxHearts")) constants.maxHeartsRefreshing = SWHelper.SafeIntCast(htData["maxHearts"]);
		if (htData.ContainsKey("maxFriendPointsPerDay")) constants.maxFriendpointsPerDay = SWHelper.SafeIntCast(htData["maxFriendPointsPerDay"]);
		if (htData.ContainsKey("flightModeCoinMulti")) {
			constants.multiFlightModeCoinBonus = SWHelper.SafeFloatCast(htData["flightModeCoinMulti"]);
		}


		if (htData.ContainsKey("fbShareResultsPic")) constants.urlFacebookShareResultScorePicture = SWHelper.SafeStringCast(htData["fbShareResultsPic"]);
		if (htData.ContainsKey("fbShareNewRankPic")) constants.urlFacebookShareNewRankPicture = SWHelper.SafeStringCast(htData["fbShareNewRankPic"]);

		if (htData.ContainsKey("iosRatingsLink")) constants.URL_ratingsLink_iOS = SWHelper.SafeStringCast(htData["iosRatingsLink"]);
		if (htData.ContainsKey("maxFacebookRequests")) constants.maxFacebookRequests = SWHelper.SafeIntCast(htData["maxFacebookRequests"]);

		if (htData.ContainsKey("googleRatingsLink")) constants.URL_ratingsLink_ANDROID_GOOGLE = SWHelper.SafeStringCast(htData["googleRatingsLink"]);
		if (htData.ContainsKey("amazonRatingsLink")) constants.URL_ratingsLink_ANDROID_AMAZON = SWHelper.SafeStringCast(htData["amazonRatingsLink"]);

		if (htData.ContainsKey("downloadLink")) constants.URL_downloadLink = SWHelper.SafeStringCast(htData["downloadLink"]);

		if (htData.ContainsKey("maxTimeStepDefault")) constants.maxTimeStepDefault = SWHelper.SafeFloatCast(htData["maxTimeStepDefault"]);
		if (htData.ContainsKey("maxTimeStepLowSpecs")) constants.maxTimeStepLowSpecs = SWHelper.SafeFloatCast(htData["maxTimeStepLowSpecs"]);
		if (htData.ContainsKey("maxSocialLeaderboardEntries")) constants.maxSocialLeaderboardEntries = SWHelper.SafeIntCast(htData["maxSocialLeaderboardEntries"]);
		if (htData.ContainsKey("maxWorldLeaderboardEntries")) constants.maxWorldLeaderboardEntries = SWHelper.SafeIntCast(htData["maxWorldLeaderboardEntries"]);
		if (htData.ContainsKey("maxWorldAroundMeLeaderboardEntries")) constants.maxWorldAroundMeLeaderboardEntries = SWHelper.SafeIntCast(htData["maxWorldAroundMeLeaderboardEntries"]);
	}

	public void SetFusionConstants(Hashtable htData)
	{
		if (htData.ContainsKey("fuseRarityLimit")) constants.fusion.fuseRarityLimit = SWHelper.SafeIntCast(htData["fuseRarityLimit"]);
		if (htData.ContainsKey("chanceRare")) constants.fusion.chanceRare = SWHelper.SafeFloatCast(htData["chanceRare"]);
		if (htData.ContainsKey("chanceVeryRare")) constants.fusion.chanceVeryRare = SWHelper.SafeFloatCast(htData["chanceVeryRare"]);
		if (htData.ContainsKey("chanceEpic")) constants.fusion.chanceEpic = SWHelper.SafeFloatCast(htData["chanceEpic"]);
	}

	public void SetFlags(Hashtable htData)
	{
		// Unlike the other setters this uses a direct cast, so the stored value must be a boxed
		// bool or the cast throws InvalidCastException.
		if (htData.ContainsKey("giftcodesEnabled")) constants.flags.giftcodesEnabled = (bool)htData["giftcodesEnabled"];
	}

	public class UserInterface
	{
		public ArrayList dailyLeagueLeaderboards;
	}

	public UserInterface userInterface = new UserInterface();

	public void SetUserInterfaceData(Hashtable interfaceData)
	{
		// Stores the same ArrayList reference that was passed in, without copying it.
		if (interfaceData.ContainsKey("dailyLeagueLeaderboards")) userInterface.dailyLeagueLeaderboards = (ArrayList)interfaceData["dailyLeagueLeaderboards"];
	}

	Hashtable _eventItemData = null;

	/// <summary>
	/// Keeps the raw table for GetActiveEventItemData and copies its tuning values into static
	/// fields of EventItemController, so they apply to every item controller at once. The "yOffset"
	/// entry is stored as heightDistance.
	/// </summary>
	public void SetActiveEventItem(Hashtable htItemData)
	{
		_eventItemData = htItemData;

		EventItemController.minIntervalMeters = SWHelper.SafeIntCast(htItemData["minIntervalMeters"]);
		EventItemController.multiIntervalMeters = SWHelper.SafeFloatCast(htItemData["multiIntervalMeters"]);
		EventItemController.speedMulti = SWHelper.SafeFloatCast(htItemData["speedMulti"]);
		EventItemController.sineMulti = SWHelper.SafeFloatCast(htItemData["sineMulti"]);
		EventItemController.sineDuration = SWHelper.SafeFloatCast(htItemData["sineDuration"]);
		EventItemController.heightDistance = SWHelper.SafeFloatCast(htItemData["yOffset"]);
	}

	public Hashtable GetActiveEventItemData()
	{
		return _eventItemData;
	}

	ArrayList _activeEvents = null;

	/// <summary>
	/// The list is stored even when it is null, and the previous event item is cleared. Each event
	/// carrying an eventItem overwrites the previous one, so only the last one in list order stays
	/// active.
	/// </summary>
	public void SetActiveEvents(ArrayList activeEvents)
	{
		_activeEvents = activeEvents;
		// Cleared first, so a new list with no eventItem leaves no item behind from an earlier
		// call.
		_eventItemData = null;

		if (activeEvents != null)
		{
			// foreach casts each element to Hashtable, so an element of any other type throws
			// InvalidCastException.
			foreach (Hashtable eventHashTable in activeEvents)
			{
				if (eventHashTable.ContainsKey("eventItem"))
				{
					Hashtable eventItem = (Hashtable)eventHashTable["eventItem"];
					if (eventItem != null)
					{
						SetActiveEventItem(eventItem);
					}
				}
			}
		}
	}

	public ArrayList GetActiveEvents()
	{
		return _activeEvents;
	}

	/// <summary>
	/// Gives 0 both before SetActiveEvents is first called and after it is given null.
	/// </summary>
	public int GetActiveEventsCount()
	{
		return _activeEvents != null ? _activeEvents.Count : 0;
	}

	Hashtable _smartButton = null;
	Hashtable _mapData = null;
	Hashtable _specialMapLocationData = null;
	public Hashtable smartButton
	{
		get { return _smartButton; }
		set { _smartButton = value; }
	}

	public Hashtable mapData
	{
		get { return _mapData; }
		set { _mapData = value; }
	}

	public Hashtable specialMapLocationData
	{
		get { return _specialMapLocationData; }
		set { _specialMapLocationData = value; }
	}

	/// <summary>
	/// Scratch values shared between callers by string key; they live only as long as this process.
	/// </summary>
	Hashtable _htTemporary = new Hashtable();

	public object GetTemporaryValue(string key)
	{
		return _htTemporary.ContainsKey(key) ? _htTemporary[key] : null;
	}

	/// <summary>
	/// Removing first lets Add replace an existing key without a duplicate-key exception. A null
	/// value therefore only deletes the key, after which GetTemporaryValue returns null, as it does
	/// for a key never set.
	/// </summary>
	public void SetTemporaryValue(string key, object value)
	{
		if (_htTemporary.ContainsKey(key))
		{
			_htTemporary.Remove(key);
		}
		if (value != null)
		{
			_htTemporary.Add(key, value);
		}
	}

	/// <summary>
	/// Private, so instances come only from shared; the guard keeps the first instance if the
	/// constructor ever ran again.
	/// </summary>
	private SWGM()
	{
		if (_SWGM == null)
		{
			_SWGM = this;
		}
	}

	/// <summary>
	/// Loads any stored credentials into username and password, keeps the screen from sleeping, and
	/// logs the graphics device details.
	/// </summary>
	public void init()
	{
		getUserNameAndPasswordFromDisc();
		SetLowSpecVersion();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		SWDebug.Log(
			"Graphics Info:" + "\nVendor:" + SystemInfo.graphicsDeviceVendor + " VeondorID:" + SystemInfo.graphicsDeviceVendorID +
			"\nGDeviceName:" + SystemInfo.graphicsDeviceName + " GDeviceId:" + SystemInfo.graphicsDeviceID +
			"\nGraphicsType:" + SystemInfo.graphicsDeviceType + " GraphicsVersion:" + SystemInfo.graphicsDeviceVersion);
	}

	public static SWGM shared
	{
		get
		{
			if (_SWGM == null)
			{
				// The constructor stores itself in _SWGM, so the result of new is not needed here.
				new SWGM();

				// Both tables are built before this getter returns the instance to any caller.
				_SWGM.createDataHashTables();
				_SWGM.createDataFromJson();

				// PlayerPrefs and the options file are touched only in play mode, not when the
				// editor reads this property outside play.
				if (Application.isPlaying)
				{
					// A missing "SV" key reads as 0, which differs from saveVersion 1, so a first
					// start also deletes any leftover options file.
					int svDefaultValue = 0;
					int currentSaveVersion = PlayerPrefs.GetInt("SV", svDefaultValue);

					SWDebug.Log("CurrentSaveVersion:" + currentSaveVersion);

					// Delete Options if SaveVersion is wrong
					if (currentSaveVersion != SWGM.saveVersion)
					{
						if (ES2.Exists(_SWGM.es2optionsPath))
						{
							ES2.Delete(_SWGM.es2optionsPath);
							Debug.Log("Options File deleted");
						}
					}

					// Written after the check, so the deletion happens only on the first start
					// after saveVersion changes.
					PlayerPrefs.SetInt("SV", SWGM.saveVersion);
				}

				// The build label gets a "-PP" suffix for one Android build setting; SetUserId may
				// later append a test group to it.
				if (SWProjectSettings.androidVersion == AndroidVersion.Playphone)
				{
					GA.SettingsGA.Build = _SWGM.clientVersion + "-PP";
				} else
				{
					GA.SettingsGA.Build = _SWGM.clientVersion;
				}
			}
			return _SWGM;
		}
	}

	/// <summary>
	/// Found by tag once and cached. Unity's overloaded == makes a destroyed cached object compare
	/// equal to null, so a new search runs after it is destroyed.
	/// </summary>
	public GameObject tempContainer
	{
		//gibt den aktuellen Container zurück; falls dieser noch nicht gefunden wurde, wird er gesucht
		get
		{
			if (_tempContainer == null)
			{
				_tempContainer = GameObject.FindGameObjectWithTag("TempContainer");
			}
			return _tempContainer;
		}
	}

	/// <summary>
	/// Taken from tempContainer on first read and kept after that.
	/// </summary>
	private Transform _tempContainerTransform;

	public Transform tempContainerTransform
	{ 
		get
		{
			if (_tempContainerTransform == null)
			{
				_tempContainerTransform = tempContainer.transform;
			}
			return _tempContainerTransform;
		}
	}

	/// <summary>
	/// FindObjectOfType scans the loaded objects, so this and the similar properties below search
	/// once and reuse the result until ResetShortcuts or destruction empties the field.
	/// </summary>
	public playerController pc
	{
		get
		{
			if (_pc == null)
			{
				_pc = UnityEngine.Object.FindObjectOfType(typeof(playerController)) as playerController;
			}
			return _pc;
		}
	}

	public GameSceneController gsc
	{
		get
		{
			if (_gsc == null)
			{
				_gsc = UnityEngine.Object.FindObjectOfType(typeof(GameSceneController)) as GameSceneController;
			}
			return _gsc;
		}
	}

	public StartSceneController ssc
	{
		get
		{
			if (_ssc == null)
			{
				_ssc = UnityEngine.Object.FindObjectOfType(typeof(StartSceneController)) as StartSceneController;
			}
			return _ssc;
		}
		// Lets a caller assign the controller directly instead of relying on the search.
		set { _ssc = value; }
	}

	public TransitionSceneController tsc
	{
		get
		{
			if (_tsc == null)
			{
				_tsc = UnityEngine.Object.FindObjectOfType(typeof(TransitionSceneController)) as TransitionSceneController;
			}
			return _tsc;
		}
		set { _tsc = value; }
	}

	public LevelGenerator lg
	{
		get
		{
			if (_lg == null)
			{
				_lg = UnityEngine.Object.FindObjectOfType(typeof(LevelGenerator)) as LevelGenerator;
			}
			return _lg;
		}
	}

	public GameObject gameLayer
	{
		get
		{
			if (_gameLayer == null)
			{
				_gameLayer = GameObject.Find("GameLayer");
			}
			return _gameLayer;
		}
	}

	public PatternLayerController plc
	{
		get
		{
			if (_plc == null)
			{
				_plc = UnityEngine.Object.FindObjectOfType(typeof(PatternLayerController)) as PatternLayerController;
			}
			return _plc;
		}
	}

	public Camera mainCamera
	{
		get
		{
			if (_mainCamera == null)
			{
				_mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
			}
			return _mainCamera;
		}
	}

	public tk2dCamera guiCamera
	{
		get
		{
			if (_guiCamera == null)
			{
				_guiCamera = UnityEngine.Object.FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
			}
			return _guiCamera;
		}
	}

	/// <summary>
	/// Nullable so that null can mark a mask not yet computed, since a LayerMask value has no empty
	/// state of its own.
	/// </summary>
	private LayerMask? _groundLayerMask = null;

	public LayerMask groundLayerMask
	{
		get
		{
			if (_groundLayerMask == null)
			{
				// Turns the layer index into a single-bit mask; for example, layer 8 gives 1 << 8
				// = 256.
				_groundLayerMask = (LayerMask)(1 << LayerMask.NameToLayer("GroundLayer"));
			}
			return (LayerMask)_groundLayerMask;
		}
	}

	/// <summary>
	/// Does nothing when id equals the current userId, so a repeated login with the same id keeps
	/// the build label and the user id as they are.
	/// </summary>
	public void SetUserId(string id, string suffixTestgroup = "")
	{
		if (userId == null || !userId.Equals(id))
		{
			// With a test group suffix the label becomes, for example, "1.3.5 groupB"; with an
			// empty suffix the label keeps its current value.
			if (!string.IsNullOrEmpty(suffixTestgroup))
			{
				if (SWProjectSettings.androidVersion == AndroidVersion.Playphone)
				{
					GA.SettingsGA.Build = clientVersion + "-PP " + suffixTestgroup;

				} else
				{
					GA.SettingsGA.Build = clientVersion + " " + suffixTestgroup;
				}
			}

			userId = id;
			GA.SettingsGA.SetCustomUserID(id);

			Debug.Log("MobPartner AppId:" + SWTracking.MOB_PARTNER_AppId + " MobpartnerCampaignId:" + SWTracking.MOB_PARTNER_CampaignId);
		}
	}

	/// <summary>
	/// Drops every cached scene reference so the next access searches the newly loaded scene. It
	/// also resets the static state of the activator, pattern and coin controllers.
	/// </summary>
	public void ResetShortcuts()
	{
		_tempContainer = null;
		_pc = null;
		_gsc = null;
		_ssc = null;
		_lg = null;
		_tsc = null;
		_plc = null;
		_gameLayer = null;
		_mainCamera = null;
		_guiCamera = null;
		_groundLayerMask = null;
		DordeNex.SWActivatorScript.reset();
		PatternController.Reset();
		CoinController.ResetCoinController();
		if (PlayphoneWrapper.current != null)
		{
			PlayphoneWrapper.current = null;
		}
	}

	public void ResetSceneSpecifics()
	{
		Window.ResetStatics();
	}

	public void InitSingletonsTestData()
	{
		SWUserData.shared.InitTestData();
		SWVStoreData.shared.InitTestData();
	}

	#region "Data related to json"
	/// <summary>
	/// Keys are boxed enum values, so a lookup must pass the CoinType, PowerUpType or CrownType
	/// value; a plain int with the same number does not match.
	/// </summary>
	private void createDataHashTables() //****** erstellt alle nötigen HashTables
	{
		htCoinSpriteNames = new Hashtable(); //Zugehörigkeit Textures Coins zu Bilddateien
		htCoinSpriteNames.Add(CoinType.Bronze_1, "Edelstein_Bronze_Level1");
		htCoinSpriteNames.Add(CoinType.Bronze_2, "Edelstein_Bronze_Level2");
		htCoinSpriteNames.Add(CoinType.Silber_1, "Edelstein_Silber_Level1");
		htCoinSpriteNames.Add(CoinType.Silber_2, "Edelstein_Silber_Level2");
		htCoinSpriteNames.Add(CoinType.Gold_1, "Edelstein_Gold_Level1");
		htCoinSpriteNames.Add(CoinType.Gold_2, "Edelstein_Gold_Level2");
		htCoinSpriteNames.Add(CoinType.Rainbow_1, "Edelstein_Regenbogen_Level1");
		htCoinSpriteNames.Add(CoinType.Rainbow_2, "Edelstein_Regenbogen_Level2");

		htPowerUpSpriteNames = new Hashtable(); //Zugehörigkeit Textures PowerUps zu Bilddateien
		htPowerUpSpriteNames.Add(PowerUpType.Bridge, "Wurzel");
		htPowerUpSpriteNames.Add(PowerUpType.Magnet, "Magnet");
		htPowerUpSpriteNames.Add(PowerUpType.Speedburst, "SpeedFlug");
		htPowerUpSpriteNames.Add(PowerUpType.Giant, "Giantgrow");

		htCoinValues = new Hashtable(); //dient dem Einlesen des Wertes der Coins, zugehörig zum Coin-Type
		htCoinValues.Add(CoinType.Bronze_1, 1);
		htCoinValues.Add(CoinType.Bronze_2, 2);
		htCoinValues.Add(CoinType.Silber_1, 3);
		htCoinValues.Add(CoinType.Silber_2, 4);
		htCoinValues.Add(CoinType.Gold_1, 5);
		htCoinValues.Add(CoinType.Gold_2, 6);
		htCoinValues.Add(CoinType.Rainbow_1, 7);
		htCoinValues.Add(CoinType.Rainbow_2, 8);

		htCrownValue = new Hashtable(); //dient dem Einlesen des Wertes der Crowns, zugehörig zum Crown-Type
		// Each crown tier is worth ten times its tier number, from 10 to 60.
		htCrownValue.Add(CrownType.Tier1, 10);
		htCrownValue.Add(CrownType.Tier2, 20);
		htCrownValue.Add(CrownType.Tier3, 30);
		htCrownValue.Add(CrownType.Tier4, 40);
		htCrownValue.Add(CrownType.Tier5, 50);
		htCrownValue.Add(CrownType.Tier6, 60);
	}

	/// <summary>
	/// Builds the running-pet table in code; the JSON text is produced only for the log line.
	/// </summary>
	private void createDataFromJson()
	{
		htRunningPets = new Hashtable(); //Zugehörigkeit RunningPets zu Bilddateien
		htRunningPets.Add("TigerPig", "RunningTigerPig");
		htRunningPets.Add("Chick", "RunningChic");
		htRunningPets.Add("Pug", "RunningPug");
		htRunningPets.Add("Wolf", "RunningWolf");

		string rpJson = SWMiniJSON.jsonEncode(htRunningPets);
		SWDebug.Log("JSON: " + rpJson);
	}

	#endregion

	#region "EasySaveOptions"

	/// <summary>
	/// Created once with encryption turned on and reused by every ES2 call below, so all tagged
	/// values are read and written with the same settings.
	/// </summary>
	private ES2Settings es2Settings {
		get {
			if (_es2Settings == null)
			{
				_es2Settings = new ES2Settings();
				_es2Settings.encrypt = true;
				_es2Settings.encryptionPassword = "ES2_ENCRYPTION_PASSWORD";
			}
			return _es2Settings;
		}
	}

	/// <summary>
	/// Returns true only when both tags exist. If only the name tag exists, username is already
	/// loaded when false is returned.
	/// </summary>
	public bool getUserNameAndPasswordFromDisc()
	{
		//used to check, if password and username are already stored with ES2 in "options.opt" on the Device
		if (!ES2.Exists(es2optionsPath)) //essentiell, da sonst ein error in die ES2.load aufgerufen wird
		{
			return false;
		}

		if (ES2.Exists(es2optionsPath + "?tag=un", es2Settings))
		{
			username = ES2.Load<string>(es2optionsPath + "?tag=un", es2Settings);
		} else
		{
			return false;
		}

		if (ES2.Exists(es2optionsPath + "?tag=pw", es2Settings))
		{
			password = ES2.Load<string>(es2optionsPath + "?tag=pw", es2Settings);
		} else
		{
			return false;
		}		

		return true;
	}

	/// <summary>
	/// Updates both fields, then writes both tags with the shared encrypted settings.
	/// </summary>
	public void saveUserNameAndPassword(string userName, string passWord)
	{
		username = userName;
		password = passWord;
		ES2.Save(username, es2optionsPath + "?tag=un", es2Settings);
		ES2.Save(password, es2optionsPath + "?tag=pw", es2Settings);
	}

	/// <summary>
	/// Removes only the name and password tags; the other tagged options in the same file remain.
	/// </summary>
	public void DeleteOptionsFile()
	{
		ES2.Delete(es2optionsPath + "?tag=un", es2Settings);
		ES2.Delete(es2optionsPath + "?tag=pw", es2Settings);
	}

	/// <summary>
	/// Defaults to true when never saved. Setting true restores full playlist volume and starts the
	/// "Intro" playlist; setting false mutes and stops playback. The choice is saved in both cases.
	/// </summary>
	public bool OptionsMusicEnabled
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=optMusic", es2Settings))
			{
				return ES2.Load<bool>(es2optionsPath + "?tag=optMusic", es2Settings);
			}
			return true;
		}
		set
		{
			if (value)
			{
				MasterAudio.PlaylistMasterVolume = 1.0f;
				MasterAudio.StartPlaylist("Intro");
			} else
			{
				MasterAudio.PlaylistMasterVolume = 0f;
				MasterAudio.StopPlaylist();
			}
			ES2.Save(value, es2optionsPath + "?tag=optMusic", es2Settings);
		}
	}

	/// <summary>
	/// Defaults to true when never saved. The setter changes MasterAudio's master volume before
	/// saving, and InitSoundVolume reapplies the saved value.
	/// </summary>
	public bool OptionsSoundEnabled
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=optSound", es2Settings))
			{
				return ES2.Load<bool>(es2optionsPath + "?tag=optSound", es2Settings);
			}
			return true;
		}
		set
		{
			if (value)
			{
				MasterAudio.MasterVolumeLevel = 1.0f;
			} else
			{
				MasterAudio.MasterVolumeLevel = 0f;
			}
			ES2.Save(value, es2optionsPath + "?tag=optSound", es2Settings);
		}
	}

	/// <summary>
	/// When nothing is saved, the result follows deathAnimationsDisabledByDefault, whose getter
	/// returns false, so the default is true.
	/// </summary>
	public bool OptionsShowDeathAnimations
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=optShowDeathAnim", es2Settings))
			{
				return ES2.Load<bool>(es2optionsPath + "?tag=optShowDeathAnim", es2Settings);
			} else
			{
				if (deathAnimationsDisabledByDefault)
				{
					return false;
				} else
				{
					return true;
				}
			}
		}
		set
		{
			ES2.Save(value, es2optionsPath + "?tag=optShowDeathAnim", es2Settings);
		}
	}

	public bool deathAnimationsDisabledByDefault
	{
		get
		{
			return false;
		}
	}

	public bool OptionsLowSpecsEnabled
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=optLowSpecsEnabled", es2Settings))
			{
				return ES2.Load<bool>(es2optionsPath + "?tag=optLowSpecsEnabled", es2Settings);
			} else
			{
				return false;
			}
		}
		set
		{
			ES2.Save(value, es2optionsPath + "?tag=optLowSpecsEnabled", es2Settings);
		}
	}

	/// <summary>
	/// The first read with no saved value writes the 0.5 default, so later reads find the tag.
	/// </summary>
	public float OptionsFlightModeSensitivity
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=optFlightModeSens", es2Settings))
			{
				return ES2.Load<float>(es2optionsPath + "?tag=optFlightModeSens", es2Settings);
			} else
			{
				float defaultValue = GetDefaultFlightModeSensitivityValue();
				ES2.Save(defaultValue, es2optionsPath + "?tag=optFlightModeSens", es2Settings);
				return defaultValue;
			}
		}
		set
		{
			ES2.Save(value, es2optionsPath + "?tag=optFlightModeSens", es2Settings);
		}
	}

	/// <summary>
	/// Collects four of the options under fixed keys; flight-mode sensitivity is not included.
	/// </summary>
	public Hashtable GetOptionsData()
	{
		Hashtable ht = new Hashtable();

		ht.Add("Music", OptionsMusicEnabled);
		ht.Add("Sound", OptionsSoundEnabled);
		ht.Add("DeathAnimations", OptionsShowDeathAnimations);
		ht.Add("LowSpecsVersion", OptionsLowSpecsEnabled);

		return ht;
	}

	/// <summary>
	/// Reads null when no token is saved; assigning null deletes the tag rather than saving a null.
	/// </summary>
	public string pushToken
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=pushToken", es2Settings))
			{
				return ES2.Load<string>(es2optionsPath + "?tag=pushToken", es2Settings);
			} else
			{
				return null;
			}
		}
		set
		{
			if (value == null)
			{
				ES2.Delete(es2optionsPath + "?tag=pushToken", es2Settings);
			} else
			{
				ES2.Save(value, es2optionsPath + "?tag=pushToken", es2Settings);
			}
		}
	}

	/// <summary>
	/// Only true is stored. Setting false deletes the tag, which the getter then reads back as
	/// false.
	/// </summary>
	public bool facebookLoginStarted
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=facebookLoginStarted", es2Settings))
			{
				return ES2.Load<bool>(es2optionsPath + "?tag=facebookLoginStarted", es2Settings);
			} else
			{
				return false;
			}
		}
		set
		{
			if (!value)
			{
				ES2.Delete(es2optionsPath + "?tag=facebookLoginStarted", es2Settings);
			} else
			{
				ES2.Save(value, es2optionsPath + "?tag=facebookLoginStarted", es2Settings);
			}
		}
	}

	/// <summary>
	/// Applies the saved sound option to MasterAudio without writing it back.
	/// </summary>
	public void InitSoundVolume()
	{
		if (OptionsSoundEnabled)
		{
			MasterAudio.MasterVolumeLevel = 1.0f;
		} else
		{
			MasterAudio.MasterVolumeLevel = 0f;
		}
	}

	/// <summary>
	/// Holds the swapped pairs written by MergeDownloadedAssetBundles. It is loaded from the file
	/// on first access, or starts as an empty dictionary when the tag does not exist.
	/// </summary>
	private Dictionary<string, string> dictDownloadedAssetBundles;

	public Dictionary<string, string> DownloadedAssetBundles
	{
		get
		{
			if (dictDownloadedAssetBundles == null)
			{
				if (ES2.Exists(es2optionsPath + "?tag=dabundles", es2Settings))
				{
					dictDownloadedAssetBundles = ES2.LoadDictionary<string, string>(es2optionsPath + "?tag=dabundles", es2Settings);

					if (dictDownloadedAssetBundles == null)
					{
						Debug.LogError("dictDownloadedAssetBundles == null!");
					}
				} else
				{
					dictDownloadedAssetBundles = new Dictionary<string, string>();
				}
			}
			return dictDownloadedAssetBundles;
		}
	}

	/// <summary>
	/// Each incoming entry is stored with key and value swapped: "a" -&gt; "b" becomes
	/// DownloadedAssetBundles["b"] = "a", overwriting any existing "b". The whole dictionary is
	/// saved once after the loop, and nothing is saved for a null or empty table.
	/// </summary>
	public void MergeDownloadedAssetBundles(Hashtable otherHashtable)
	{
		if (otherHashtable != null && otherHashtable.Count > 0)
		{
			// Both keys and values of the incoming table are cast to string.
			foreach (string key in otherHashtable.Keys)
			{
				if (DownloadedAssetBundles.ContainsKey((string)otherHashtable[key]))
				{
					DownloadedAssetBundles[(string)otherHashtable[key]] = key;
				} else
				{
					DownloadedAssetBundles.Add((string)otherHashtable[key], key);
				}
			}
			ES2.Save(dictDownloadedAssetBundles, es2optionsPath + "?tag=dabundles", es2Settings);
		}
	}

	/// <summary>
	/// Uses the version last received from the server; while serverClientVersion is still null this
	/// returns true.
	/// </summary>
	public bool isClientVersionUpToDate()
	{
		return isClientVersionUpToDate(serverClientVersion);
	}

	/// <summary>
	/// Compares the two version strings part by part, as numbers where both parts are numeric and
	/// as text otherwise. Returns true when clientVersion is equal to or newer than compareVersion.
	/// It also returns true when compareVersion is null, because any non-null string sorts after null.
	/// </summary>
	public bool isClientVersionUpToDate(string compareVersion)
	{
		// This first value matters only when one side is null. A null compareVersion sorts before
		// any string, giving a positive diff.
		int diff = string.Compare(clientVersion, compareVersion);
		if (clientVersion != null && compareVersion != null)
		{
			string[] clientParts = clientVersion.Split('.');
			string[] compareParts = compareVersion.Split('.');
			diff = 0;
			// Stops at the first differing part. For example, "1.3.5" against "1.3.10" compares 1
			// = 1 and 3 = 3, then finds 5 < 10, so diff is negative and the result is false; a
			// text comparison would have put "5" after "10".
			for (int i = 0; diff == 0 && i < Math.Max(clientParts.Length, compareParts.Length); i++)
			{
				// A missing part counts as "0", so "1.3" equals "1.3.0".
				string clientPart = i < clientParts.Length ? clientParts[i] : "0";
				string comparePart = i < compareParts.Length ? compareParts[i] : "0";
				int clientNumber, compareNumber;
				if (int.TryParse(clientPart, out clientNumber) && int.TryParse(comparePart, out compareNumber))
				{
					diff = clientNumber.CompareTo(compareNumber);
				} else
				{
					// Used when either part is not a whole number, such as "5b"; those two parts
					// are then compared as text.
					diff = string.Compare(clientPart, comparePart);
				}
			}
		}

		if (diff < 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Reads 0 when nothing has been saved yet; currentLocalizationVersion below works the same
	/// way.
	/// </summary>
	public int currentAssetVersion
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=cAV", es2Settings))
			{
				return ES2.Load<int>(es2optionsPath + "?tag=cAV", es2Settings);
			} else
			{
				return 0;
			}
		}
		set
		{
			ES2.Save(value, es2optionsPath + "?tag=cAV", es2Settings);
		}
	}

	public int currentLocalizationVersion
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=cLOCV", es2Settings))
			{
				return ES2.Load<int>(es2optionsPath + "?tag=cLOCV", es2Settings);
			} else
			{
				return 0;
			}
		}
		set
		{
			ES2.Save(value, es2optionsPath + "?tag=cLOCV", es2Settings);
		}
	}

	#region SessionErrorTracking
	/// <summary>
	/// -1 when nothing is stored, which HandleSessionTracking treats as no record; the two counters
	/// below follow the same rule.
	/// </summary>
	public int sessionErrorTimeOut
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=session_ERROR_timeout", es2Settings))
			{
				return ES2.Load<int>(es2optionsPath + "?tag=session_ERROR_timeout", es2Settings);
			} else
			{
				return -1;
			}
		}
		set
		{
			ES2.Save(value, es2optionsPath + "?tag=session_ERROR_timeout", es2Settings);
		}
	}

	public int sessionErrorNotConnectedToServer
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=session_ERROR_notConnectedToServer", es2Settings))
			{
				return ES2.Load<int>(es2optionsPath + "?tag=session_ERROR_notConnectedToServer", es2Settings);
			} else
			{
				return -1;
			}
		}
		set
		{
			ES2.Save(value, es2optionsPath + "?tag=session_ERROR_notConnectedToServer", es2Settings);
		}
	}

	public int sessionErrorNoInternetConnection
	{
		get
		{
			if (ES2.Exists(es2optionsPath + "?tag=session_ERROR_noInternetConnection", es2Settings))
			{
				return ES2.Load<int>(es2optionsPath + "?tag=session_ERROR_noInternetConnection", es2Settings);
			} else
			{
				return -1;
			}
		}
		set
		{
			ES2.Save(value, es2optionsPath + "?tag=session_ERROR_noInternetConnection", es2Settings);
		}
	}

	/// <summary>
	/// Reports each counter whose stored value is 0 or more, then writes 0 to all three. On the
	/// very first run all three read -1 and nothing is sent. After that, each counter is sent on
	/// every call, even when it is 0.
	/// </summary>
	public void HandleSessionTracking()
	{
		if (sessionErrorTimeOut >= 0)
		{
			SWTracking.trackEvent("SWSession:Errors:Timeout", sessionErrorTimeOut);
			SWDebug.Log("Track: TimeOut: " + sessionErrorTimeOut);
		}
		if (sessionErrorNotConnectedToServer >= 0)
		{
			SWTracking.trackEvent("SWSession:Errors:NotConnectedToServer", sessionErrorNotConnectedToServer);
			SWDebug.Log("Track: Not connected to server: " + sessionErrorNotConnectedToServer);
		}
		if (sessionErrorNoInternetConnection >= 0)
		{
			SWTracking.trackEvent("SWSession:Errors:NoInternetConnection", sessionErrorNoInternetConnection);     
			SWDebug.Log("Track: No Internet: " + sessionErrorNoInternetConnection);
		}

        // reset error values
		sessionErrorTimeOut = 0;
		sessionErrorNotConnectedToServer = 0;
		sessionErrorNoInternetConnection = 0;
	}
	#endregion
	#endregion

	#region Raise Events
	/// <summary>
	/// The null checks in these methods avoid a NullReferenceException when no handler is
	/// subscribed.
	/// </summary>
	public void RaiseEvent_UpdateCurrencies()
	{
		if (On_UpdateCurrencies != null)
			On_UpdateCurrencies();
	}

	public void RaiseEvent_UpdateCharacterViews()
	{
		if (On_UpdateCharacterViews != null)
			On_UpdateCharacterViews();
	}

	public void RaiseEvent_UpdateMountViews()
	{
		if (On_UpdateMountViews != null)
			On_UpdateMountViews();
	}

	public void RaiseEvent_UpdatePetViews()
	{
		if (On_UpdatePetViews != null)
			On_UpdatePetViews();
	}

	public void RaiseEvent_UpdateStatsValues()
	{
		if (On_UpdateStatsValues != null)
			On_UpdateStatsValues();
	}

	public void RaiseEvent_UpdatePurchasablePowerUpShop()
	{
		if (On_UpdatePurchasablePowerUpShop != null)
			On_UpdatePurchasablePowerUpShop();
	}

	public void RaiseEvent_UpdateBuffs()
	{
		if (On_UpdateBuffs != null)
			On_UpdateBuffs();
	}

	/// <summary>
	/// Fires the On_UpdateActiveMissions subscribers.
	/// </summary>
	public void RaiseEvent_UpdateActiveEvents()
	{
		if (On_UpdateActiveMissions != null)
			On_UpdateActiveMissions();
	}

	public void RaiseEvent_UpdateRemainingRewardedVideos()
	{
		if (On_UpdateRemainingRewardedVideos != null)
			On_UpdateRemainingRewardedVideos();
	}

	public void RaiseEvent_UpdateOwnCountryFlag()
	{
		if (On_UpdateOwnCountryFlag != null)
		{
			On_UpdateOwnCountryFlag();
		}
	}
	#endregion

	/// <summary>
	/// Three quarters of the amount, rounded toward zero by the int cast: 10 gives 7, and 1 gives
	/// 0.
	/// </summary>
	public int GetCoinBonusForCoinGroupValue(int amount)
	{
		//gets the amount of coins for the used coin group. 
		return (int)((float)amount * 0.75f);
	}

	private bool _isPaused = false;

	public bool GameisPaused
	{
		get { return _isPaused; }
		set
		{
			_isPaused = value;
		}
	}

	// Helpers

	public string GetPetFrameName(int rarity, bool selected)
	{
		// Rarities 1 to 4 have their own frames; any other value gets the unselected common frame
		// even when selected is true.
		switch (rarity)
		{
			case 1:
				return selected ? "SetzkastenCommon_Aktiv" : "SetzkastenCommon";
			case 2:
				return selected ? "SetzkastenSelten_Aktiv" : "SetzkastenSelten";
			case 3:
				return selected ? "SetzkastenSeherSelten_Aktiv" : "SetzkastenSeherSelten";
			case 4:
				return selected ? "SetzkastenEpic_Aktiv" : "SetzkastenEpic";
		}

		return "SetzkastenCommon";
	}

	public string GetPetBackgroundName(int rarity)
	{
		// 0 and 5 have their own backgrounds; any value outside 0 to 5 falls back to the rarity 1
		// background.
		switch (rarity)
		{
			case 1:
				return "pets_01_normal";
			case 2:
				return "pets_02_rare";
			case 3:
				return "pets_03_very_rare";
			case 4:
				return "pets_04_epic";
			case 5:
				return "pets_05_legendary";
			case 0:
				return "pets_05_unique";
			default:
				return "pets_01_normal";
		}
	}

	public void SetLowSpecVersion()
	{
	}

	static public bool isLowMemoryDevice
	{
		get
		{
			return false;
		}
	}

	public float GetDefaultFlightModeSensitivityValue()
	{
		float defaultValue = 0.5f;
		return defaultValue;
	}

	public float GetContentScaleFactor()
	{
		// 162 dpi maps to 1 and denser screens scale down, so 324 dpi gives 0.5. Lower densities
		// are capped at 1, and an unreported dpi of 0 also gives 1.
		return Screen.dpi > 0 ? Mathf.Min(1.0f, 162.0f / Screen.dpi) : 1;
	}

	public bool DeviceIsRetina()
	{
		return false;
	}
	#region TEST

	/// <summary>
	/// Builds 20 fake entries scored from 2000 down to 100 in steps of 100. The player fills the
	/// 1-based slot at userRank, so a rank outside 1 to 20 leaves the player out. The first and
	/// second-to-last slots, when not the player's, use name and portrait keys instead of userName
	/// and userId.
	/// </summary>
	public ArrayList TEST_GetSocialLeaderboard(int userRank)
	{
		ArrayList leaderboardEntries = new ArrayList();

		int maxEntries = 20;
		for (int i = 0; i < maxEntries; i++)
		{
			Hashtable htEntry = new Hashtable();
			if (i + 1 == userRank)
			{
				htEntry.Add("userName", SWUserData.shared.DisplayName);
				htEntry.Add("userId", SWUserData.shared.userId);
			} else if (i == 0)
			{
				htEntry.Add("name", "Lycor");
				htEntry.Add("portrait", "PorLycor");
			} else if (i == maxEntries - 2)
			{
				htEntry.Add("name", "Rachel");
				htEntry.Add("portrait", "PorRachel");
			} else
			{
				htEntry.Add("userName", "User " + i);
				htEntry.Add("userId", "" + i);
			}
			// Stored as double, the same numeric type used for the amounts in TEST_GetReward.
			htEntry.Add("score", (double)((maxEntries - i) * 100));
			leaderboardEntries.Add(htEntry);
		}

		return leaderboardEntries;
	}

	public Hashtable TEST_GetReward()
	{
		Hashtable htReward = new Hashtable();
		htReward.Add("currency1", 1000d);
		htReward.Add("currency2", 50d);
		htReward.Add("currency3", 2d);
		htReward.Add("FGEPIC", 4d);
		return htReward;
	}
	#endregion

	/// <summary>
	/// One Android build setting selects the alternate ratings link; every other setting, including
	/// non-Android builds, returns the other link.
	/// </summary>
	public string StoreURL {
		get
		{
			if (SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			{
				return constants.URL_ratingsLink_ANDROID_AMAZON;
			}
			return constants.URL_ratingsLink_ANDROID_GOOGLE;

		}
	}

	/// <summary>
	/// Forwards the message to the first WindowManager found in the loaded scene; the search runs
	/// again on every call.
	/// </summary>
	public void handleGameSparksMessage(Hashtable htMessage)
	{
		UnityEngine.Object.FindObjectOfType<WindowManager>().HandleGameSparksMessage(htMessage);
	}

	public void CreateLocalNotifications()
	{
		
	}
}
