/*
 * Holds game-wide settings as public instance fields: localization keys, shop short codes,
 * currency symbols and colors, limits, URLs and frame-step values. Nothing is const or readonly,
 * so every value here is only a starting value that any holder of a Constants object can
 * overwrite. Two nested classes group the fusion chances and the feature flags the same way. Other
 * code reaches it through SWGM.constants, as ResourcesDownloadManager does for LocDefault and the
 * Android data path.
 */
using UnityEngine;

public class Constants {
	
	/// <summary>
	/// Passed as the first argument to Lang.GetText in ResourcesDownloadManager, next to a text key
	/// and a fallback text.
	/// </summary>
	public string LocDefault = "Nosferatu Localization";
	
	#region SHOP CONSTANTS
	public string scTokenSummon = "TOKEN_SMNNPET";
	public string scTokenSummonPremium = "TOKEN_SMNPPET";
	public string scTokenSummonEpic = "TOKEN_SMNEPET";
	#endregion
	
	#region INVENTORY CONSTANTS
	/// <summary>
	/// These two have no initializer, so they stay null until something assigns them.
	/// </summary>
	public string urlFacebookShareResultScorePicture;
	public string urlFacebookShareNewRankPicture;
	#endregion
	
	#region FUSIONCONSTANTS
	public string scFusionGemRare = "FGRARE";
	public string scFusionGemVeryRare = "FGVERYRARE";
	public string scFusionGemEpic = "FGEPIC";
	
	public string scFusionTokenPetRarityR2 = "TOKEN_PETR2";
	public string scFusionTokenPetRarityR3 = "TOKEN_PETR3";
	public string scFusionTokenPetRarityR4 = "TOKEN_PETR4";
	#endregion
	
	#region PROPERTYCONSTANTS
	public string scPropertySecondPet = "PROPERTY_SECONDPET";
	#endregion
	
	#region USERDATA PROPERTIES
	/// <summary>
	/// The character fields and the three shop colors below pair up by currency name: skulls, gold
	/// and hearts each have both a symbol and a color.
	/// </summary>
	public string charSkulls = "¾";
	public string charGold = "½";
	public string charHearts = "¼";
	public string charChecker = "⅕"; // ⅕
	public string charFuseGemRare = "⅛"; // FuseMaterial_GemRare ⅛
	public string charFuseGemVeryRare = "⅜"; // FuseMaterial_GemVeryRare ⅜
	public string charFuseGemEpic = "⅝"; // FuseMaterial_GemEpic ⅝
	/// <summary>
	/// Channels are written as 0-255 values divided by 255f to land in Unity's 0-1 color range. The
	/// f suffix keeps the division floating-point: 60/255 in integers would be 0, while 60/255f
	/// gives about 0.235.
	/// </summary>
	public Color colorShopSkulls = new Color(60/255f, 91/255f, 145/255f);
	public Color colorShopGold = new Color(128/255f, 60/255f, 205/255f);
	public Color colorShopHearts = new Color(222/255f, 66/255f, 91/255f);
	#endregion
	
	#region COLORS
	public string charColorPink = "^cf8ff";
	public string charColorWhite = "^cffff";
	public string charColorBlack = "^c000f";
	public string charColorOrange = "^cf99f";
	public string charColorLightBlue = "^c9fff";
	public string charColorLightPink = "^cf9ff";
	public string charColorLightYellow = "^cff9f";
	public string charColorLightGreen = "^c9f9f";
	public string charColorGoldOrange = "^ccf90";
	#endregion
	
	#region SERVER
	public string clientLowSpecSuffix = " LS";
	
	// how long is the App running (InBackground) before AppCategory GameState is called
	public long timeMaxAppInBackgroundWithoutRestart = 300; // in s, 5min
	
	#region CURRENCIESANDISTEMTYPES
	public int maxFriendpointsForPresent = 500;
	public int maxHeartsRefreshing = 10;
	public int maxFriendpointsPerDay = 100;
	
	public int maxFacebookRequests = 50;
	#endregion
	
	#region GAMEPARAMETERS
	// counts only in multiflight
	public float multiFlightModeCoinBonus = 1f;
	#endregion
	
	#region GAMEOPTIONS
	#region FUSION
	/// <summary>
	/// Each Constants object gets its own FusionConstants. All three chances start at zero, so a
	/// reader sees zero until something sets them.
	/// </summary>
	public FusionConstants fusion = new FusionConstants();
	public class FusionConstants {
		public float chanceRare = 0f;
		public float chanceVeryRare = 0f;
		public float chanceEpic = 0.0f;
		
		public int fuseRarityLimit = 1; // 0 = Normal, 1 = Rare, 2 = VeryRare, 3 = Epic
	}
	#endregion
	
	#region FLAGS
	/// <summary>
	/// giftcodesEnabled starts false and reads off until something sets it.
	/// </summary>
	public GameFlags flags = new GameFlags();
	public class GameFlags {
		public bool giftcodesEnabled = false;
	}
	#endregion
	
	#region LEADERBOARDS
	public int maxSocialLeaderboardEntries = 50;
	public int maxWorldLeaderboardEntries = 100;
	public int maxWorldAroundMeLeaderboardEntries = 15;
	#endregion
	
	#endregion
	#endregion
	
	#region URLs
	/// <summary>
	/// ResourcesDownloadManager.downloadPath returns this fixed path only when
	/// Application.persistentDataPath is null or empty.
	/// </summary>
	public string PERSISTENT_DATA_PATH_ANDROID = "/storage/sdcard0/Android/data/com.nordero.nosferatu2/files";
	public string URL_facebookSite = "https://www.facebook.com/ExampleGamePage";
	
	public string URL_ratingsLink_iOS = "http://phobos.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=YOUR_APP_STORE_ID&mt=8";
	public string URL_ratingsLink_ANDROID_GOOGLE = "market://details?id=com.nordero.nosferatu2";
	public string URL_ratingsLink_ANDROID_AMAZON = "http://www.amazon.com/gp/mas/dl/android?p=com.nordero.nosferatu2";
	public string URL_downloadLink = "http://download.example/game";
	
	public string URL_termsOfService = "http://www.studio.example/?page=imprint";
	public string URL_faq = "https://docs.google.com/document/d/YOUR_DOCUMENT_ID/pub";
	#endregion
	
	
	#region MISC
	public float scaleBackground = 1f;
	/// <summary>
	/// Starts as (0, 0) and is not set anywhere in this class.
	/// </summary>
	public Vector2 screenSizeInPixel = new Vector2(0f, 0f);
	
	#region GAMEOPTIONS
	
	/// <summary>
	/// The low-spec step is twice the default, 0.1 against 0.05.
	/// </summary>
	public float maxTimeStepDefault = 0.05f;
	public float maxTimeStepLowSpecs = 0.1f;
	#endregion
	#endregion
	
	#region DEPRECATED
	#region SHOP CONSTANTS
	/// <summary>
	/// These sit under DEPRECATED but are still initialized, so any reader still gets these keys.
	/// </summary>
	public string LocShopFriendpointsforone = "FRIENDPOINT_FORONE";
	public string LocShopFriendpointsforten = "FRIENDPOINT_FORTEN";
	public string LocShopFriendpointsforhundred = "FRIENDPOINT_FORHUNDRED";
	
	public string LocShopHeartsforone = "HEART_FORONE";
	public string LocShopHeartsforhundred = "HEART_FORHUNDRED";
	public string LocShopHeartsforthousand = "HEART_FORTHOUSAND";
	
	public string LocShopManaforone = "MANA_FORONE";
	public string LocShopManaforten = "MANA_FORFIVEMANA";
	public string LocShopManaForButton = "MANA_FORMANABUTTON";
	
	
	
	public string LocShopTokenSummonNormalFriendpointsOne = "TOKEN_SUMMONNORMAL_FRIENDPOINTS_ONE";
	public string LocShopTokenSummonNormalFriendpointsTen = "TOKEN_SUMMONNORMAL_FRIENDPOINTS_TEN";
	public string LocShopTokenSummonNormalFriendpointsHundred = "TOKEN_SUMMONNORMAL_FRIENDPOINTS_HUNDRED";
	public string LocShopTokenSummonNormalGems = "TOKEN_SUMMONNORMAL_GEMS";
	public string LocShopTokenSummonNormalGemsForManaWorld = "TOKEN_SUMMONNORMAL_GEMS_FORMANAWORLD";
	
	public string LocShopTokenSummonPremiumFriendpoints = "TOKEN_SUMMONPREMIUM_FRIENDPOINTS";
	public string LocShopTokenSummonPremiumGems = "TOKEN_SUMMONPREMIUM_GEMS";
	
	public string LocShopTokenSummonTypical = "TOKEN_SUMMON_TYPICAL";
	public string LocShopTokenSummonSpecial = "TOKEN_SUMMON_SPECIAL";
	public string LocShopTokenSummonLow = "TOKEN_SUMMON_LOW";
	public string LocShopTokenSummonHigh = "TOKEN_SUMMON_HIGH";
	public string LocShopTokenSummonRare = "TOKEN_SUMMON_RARE";
	public string LocShopTokenSummonLemure = "TOKEN_SUMMON_LEMURE";
	public string LocShopTokenSummonTitan = "TOKEN_SUMMON_TITAN";
	
	#endregion
	#endregion
	
}
