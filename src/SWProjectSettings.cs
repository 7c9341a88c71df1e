/*
 * Holds project-wide build and service settings in one ScriptableObject and exposes each
 * serialized field through a static property. Every property goes through Instance, which loads
 * the asset from Resources on first use and caches it, so all callers read and write the same
 * object. Setters write the field on that object and then call DirtyEditor. The public constants
 * beside them are compile-time debug switches, so changing one needs a rebuild of every caller
 * that uses it.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// User to work with with the Settings File 
/// </summary>
public class SWProjectSettings : ScriptableObject
{
	// inspector Debug Setting in Nosferatu
	[SerializeField]
	private bool _showDebugLog;

	/// <summary>
	/// Serialized values come from the loaded asset; on the fallback object made in Instance they
	/// start at the initializers shown here, or the type default where there is none.
	/// </summary>
	[SerializeField]
	private bool _enableTracking;

	[SerializeField]
	private AndroidVersion _androidVersion;

	[SerializeField]
	private bool _iosIapIsSandbox;

	[SerializeField]
	private string _pathIOSCopyDirectory;


	#region Gamecenter
	
	[SerializeField]
	private string _gamecenter_leaderboardHighscore = string.Empty;
	#endregion
	
	
	#region AdSpace
	/// <summary>
	/// There is one key per store, and appodealApplicationKey picks between the Amazon and Google
	/// ones by androidVersion.
	/// </summary>
	[SerializeField]
	private string _appodeal_applicationKey_apple = string.Empty;
	[SerializeField]
	private string _appodeal_applicationKey_google = string.Empty;
	[SerializeField]
	private string _appodeal_applicationKey_amazon = string.Empty;
	#endregion
	
	
	#region Playphone
	[SerializeField]
	private bool _playphone_isDebug = false;
	[SerializeField]
	private string _playphone_googlePublicKey = string.Empty;
	[SerializeField]
	private string _playphone_secretKey = string.Empty;
	[SerializeField]
	private string _playphone_bundleIdentifier = string.Empty;
	[SerializeField]
	private PlayphoneStore _playphoneStore = PlayphoneStore.GooglePlay;
	#endregion


	#region AndroidManifest
	[SerializeField]
	private bool _androidManifestNeedsUpdate = false;
	#endregion

	#region Nosferatu Config
	/// <summary>
	/// Resources.Load takes this bare name without the extension and finds an asset with this name
	/// in any Resources folder.
	/// </summary>
	private const string swSettingsAssetName =  "NosferatuSettings";
	private const string swSettingsPath = "Prinoro/Nosferatu/Resources";
	private const string swSettingsAssetExtension = ".asset";


	// This setting is only for debugging!!!
	public const bool checkVersionOnServerIsDebug = false;
	// This setting is only for debugging!!!
	public const int debugAssetVersion = 0;
	// This setting is only for testing the transition effects inside the game.
	public const bool useTestGameScene = false;
	// This setting is only for debugging to emulate all assets are from the lower quality mode. 
	public const bool overrideIsLowSpecsVersion = false;
	//This setting is only for debugging! If true the AppsFlyer events will also be send in debug Versions from the device.
	//for debug devices
	public const bool mobileAppTrackingIsDebug = false;
	
	/// <summary>
	/// The cache is static, so after the first access every property shares this one object.
	/// </summary>
	private static SWProjectSettings instance;
	
	public static SWProjectSettings Instance 
	{
		get
		{
			// ReferenceEquals skips Unity's overloaded null check, so a destroyed but still
			// referenced object is returned rather than loaded again.
			if (object.ReferenceEquals(instance,null)) 
			{
				// The as cast yields null when the found asset is of another type, and that case
				// also reaches the fallback below.
				instance = Resources.Load(swSettingsAssetName) as SWProjectSettings;
				if (object.ReferenceEquals(instance,null)) 
				{
					// The fallback is not loaded from disk, so it holds only the field defaults,
					// and it is cached like a loaded asset.
					instance = ScriptableObject.CreateInstance<SWProjectSettings>();
				}
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Touching any of these properties first triggers the load in Instance.
	/// </summary>
	public static bool showDebugLog
	{
		get { return Instance._showDebugLog; }
		set { 
			Instance._showDebugLog = value;
			DirtyEditor();
		}
	}

	public static bool enableTracking
	{
		get { return Instance._enableTracking; }
		set { 
			Instance._enableTracking = value;
			DirtyEditor();
		}
	}



	public static AndroidVersion androidVersion
	{
		get { return Instance._androidVersion; }
		set { 
			Instance._androidVersion = value;
			DirtyEditor();
		}
	}

	public static bool iosIapIsSandbox
	{
		get { return Instance._iosIapIsSandbox; }
		set { 
			Instance._iosIapIsSandbox = value;
			DirtyEditor();
		}
	}

	public static string pathIOSCopyDirectory
	{
		get { return Instance._pathIOSCopyDirectory; }
		set { 
			Instance._pathIOSCopyDirectory = value;
			DirtyEditor();
		}
	}


	public static string gamecenterLeaderboardHighscore
	{
		get { return Instance._gamecenter_leaderboardHighscore; }
		set { 
			Instance._gamecenter_leaderboardHighscore = value;
			DirtyEditor();
		}
	}

	
	/// <summary>
	/// Both accessors route by androidVersion, so changing androidVersion switches which stored key
	/// this property reaches.
	/// </summary>
	public static string appodealApplicationKey {
		get {
			// For example, with androidVersion set to Amazon, setting this writes only the Amazon
			// key and leaves the Google key unchanged; any other value uses the Google key.
			if (androidVersion == AndroidVersion.Amazon) 
				return Instance._appodeal_applicationKey_amazon;
			return Instance._appodeal_applicationKey_google;
		} set {
			if(androidVersion == AndroidVersion.Amazon)
				Instance._appodeal_applicationKey_amazon = value;
			else
				Instance._appodeal_applicationKey_google = value;
			DirtyEditor();
		}
	}
	
	public static bool playphoneIsDebug
	{
		get { return Instance._playphone_isDebug; }
		set { 
			Instance._playphone_isDebug = value;
			DirtyEditor();
		}
	}
	
	public static string playphoneGooglePublicKey
	{
		get { return Instance._playphone_googlePublicKey; }
		set { 
			Instance._playphone_googlePublicKey = value;
			DirtyEditor();
		}
	}

	public static string playphoneSecretKey
	{
		get { return Instance._playphone_secretKey; }
		set { 
			Instance._playphone_secretKey = value;
			DirtyEditor();
		}
	}

	public static string playphoneBundleIdentifier
	{
		get { return Instance._playphone_bundleIdentifier; }
		set { 
			Instance._playphone_bundleIdentifier = value;
			DirtyEditor();
		}
	}

	public static PlayphoneStore playphoneStore
	{
		get { return Instance._playphoneStore; }
		set { 
			Instance._playphoneStore = value;
			DirtyEditor();
		}
	}

	#region AndroidManifest

	public static bool androidManifestNeedsUpdate
	{
		get { return Instance._androidManifestNeedsUpdate; }
		set { 
			Instance._androidManifestNeedsUpdate = value;
			DirtyEditor();
		}
	}


	#endregion


	private static void DirtyEditor ()
	{
	}

	#endregion
	
	

}
