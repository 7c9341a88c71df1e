/*
 * Drives the start-up scene's connection and version checks as a set of small steps, each of which
 * either acts or broadcasts a PlayMaker event naming its outcome. Awake wires up the shared
 * pieces: a GameSparks controller found in the scene or created from a prefab, the Facebook
 * controller on that same object, and the resources download manager. The download manager is
 * given both managers and kept inactive until a download step turns it on. The version step sends
 * client, asset, device and option data to the server. It stores the server's client version,
 * timeout and tracking ids, hands any asset bundle list to the download manager, then broadcasts
 * VERSION VALID or VERSION INVALID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using HutongGames.PlayMaker;

public class StartUpSceneManager : MonoBehaviour
{
	WindowManager	windowManager;
	GameSparksController gsc = null;
	/// <summary>
	/// Filled in Awake; fbc is taken from the same GameObject as gsc, so it stays null whenever gsc
	/// is null.
	/// </summary>
	FacebookController fbc = null;
	ResourcesDownloadManager rdm;
	
	public GameObject goStatus;
	public tk2dTextMesh textStatus;
	public tk2dTextMesh tmPreviewVersion;
	
	/// <summary>
	/// Gates only the prefab creation in AddGameSparksController; a controller already in the scene
	/// is used either way.
	/// </summary>
	bool EnableGameSparks = true;
	
	// Use this for initialization
	void Awake ()
	{
		windowManager = FindObjectOfType(typeof(WindowManager)) as WindowManager;

		// GameSparks
		if(gsc == null)
		{
			// A controller placed in the scene is preferred over creating one from the prefab.
			gsc = FindObjectOfType(typeof(GameSparksController)) as GameSparksController;
			if(gsc!=null)
			{
				SWDebug.Log("GameSparksController found inscene!!!!");
			}
			else
			{
				AddGameSparksController();
			}
		}
		if(gsc!=null && fbc == null)
			fbc = gsc.GetComponent<FacebookController>();
	
		
		// ResourceDownloadManager
		rdm = FindObjectOfType(typeof(ResourcesDownloadManager)) as ResourcesDownloadManager;
		// The download manager gets the GameSparks and window managers before anything uses it and
		// is then disabled; InitDownloadAssetBundles and InitDownloadMissingAssetBundles
		// reactivate it before starting work.
		rdm.SetGameSparksController(gsc);
		rdm.SetWindowManager(windowManager);
		rdm.gameObject.SetActive(false);
		
		// The preview version label stays visible only in preview builds.
		if(!GameSparksSettings.PreviewBuild)
			tmPreviewVersion.gameObject.SetActive(false);
	
	}
	
	void Start()
	{
		// Status text shown while the connection steps run; GameSparks_GetVersions hides its whole
		// object.
		textStatus.text = SWHelper.GetLocalizedString("connecting...");
	}
	
	void Init()
	{
		if(SWGM.shared.OptionsMusicEnabled)
		{
			DarkTonic.MasterAudio.MasterAudio.ChangePlaylistByName ("Intro", true);
		}
		// Records in the shared game state that the start-up scene is current and was not launched
		// on its own.
		SWGM.shared.isGameSceneStandalone = false;
		SWGM.shared.gameScene = GameScene.StartUpScene;
		windowManager.AdjustZOrder();
		
		SWGM.shared.HandleSessionTracking();
	}
	
	void InitFacebook()
	{
		fbc.Init();
	}
	
	void AddGameSparksController()
	{
		if(gsc == null && EnableGameSparks)
		{
			SWDebug.Log("Init gameSparks");
			// The load path must match the prefab's location under a Resources folder; the
			// instance's GameSparksController becomes gsc.
			GameObject goGS = (GameObject)Instantiate(Resources.Load("Prefabs/GameSparksManager"));
			gsc = goGS.GetComponent<GameSparksController>();
		}
	}
	
	/// <summary>
	/// Routes on the controller's state. If the connection is not yet checked, the wait is extended
	/// and Connecting is broadcast; if checked and authenticated, Login; if checked but not
	/// authenticated, DeviceAuth. Nothing is broadcast when gsc is null.
	/// </summary>
	void GameSparks_Authenticated()
	{
		if(gsc != null)
		{
			if(!gsc.connectionChecked)
			{
				gsc.SetWaitTimer(10.0f); // wait max another 10 seconds
				
				PlayMakerFSM.BroadcastEvent("GameSparks: Connecting");
				SWDebug.Log("GS: STILL CONNECTING!");
			}
			else if(gsc.Authenticated())
			{
				PlayMakerFSM.BroadcastEvent("GameSparks: Login");
			}
			else
			{
				PlayMakerFSM.BroadcastEvent("GameSparks: DeviceAuth");
			}
		}
	}
	
	void OpenLoginWindow()
	{
		WindowLogin window = windowManager.CreateLoginWindow();
		windowManager.InsertWindowOnTopOfAllOthers(window);
	}
	
	void OpenUpdateClientWindow()
	{
		WindowAlert alert = windowManager.CreateAlertWindow();
		alert.SetContent(
			Lang.GetText(SWGM.constants.LocDefault, "Update Client", "Update Client"),
			Lang.GetText(SWGM.constants.LocDefault, "the client needs to be updated", "the client needs to be updated"),
			Lang.GetText(SWGM.constants.LocDefault, "OK", "OK")
		);
		// The alert's button calls Callback_ClientWindowButton on this GameObject by name, which
		// opens the store page.
		alert.SetRetry(gameObject, "Callback_ClientWindowButton");
		windowManager.InsertWindowOnTopOfAllOthers(alert);			
	}
	
	void Callback_ClientWindowButton()
	{
		Application.OpenURL(SWGM.shared.StoreURL);
	}
	
	void LoadStartScene()
	{
		Application.LoadLevel("StartScene");
	}
	
	void GameSparks_DeviceAuth()
	{
		// The response's JSON data is converted to a Hashtable; when HandleErrorWindow returns
		// false, the callback ends without a success event, after passing this GameObject and this
		// method's name along.
		new DeviceAuthenticationRequest().Send((response) => {
			
			Hashtable ret = GameSparksController.DictionaryToHashtable(response.JSONData);						

			SWDebug.Log("AsyncDeviceAuth");
			
			if(!windowManager.HandleErrorWindow(ret , gameObject, "GameSparks_DeviceAuth"))
			{
				return;
			}
										 
			PlayMakerFSM.BroadcastEvent("GameSparks: DeviceAuth Succesful");
			
			return;
		} );
	}
	
	void GameSparks_GetVersions()
	{
		goStatus.SetActive(false);
		// The payload has top-level clientVersion and assetVersion plus a nested data table.
		// Low-spec builds append the low-spec suffix so the server sees a distinct client version
		// string.
		Hashtable htData = new Hashtable();
		
		if(SWGM.shared.isLowSpecsVersion)
		{
			htData.Add("clientVersion",SWGM.shared.clientVersion + SWGM.constants.clientLowSpecSuffix);
		}
		else
		{
			htData.Add("clientVersion",SWGM.shared.clientVersion);
		}
		SWDebug.Log("Current Asset Version:" + SWGM.shared.currentAssetVersion);
		htData.Add("assetVersion",SWGM.shared.currentAssetVersion);
		
		
		// Locale and device details for the server. androidVersion and publisher are always added,
		// picked from the build's android variant; usesHCPDP is added only when persistentDataPath
		// is empty.
		Hashtable addData = new Hashtable();
		addData.Add("language", SWHelper.GetLanguageCodeString(Application.systemLanguage));
		addData.Add("os", gsc.platform);
		addData.Add("tzoffset", SWHelper.timezoneOffsetInMilliseconds());
		addData.Add("device", new Hashtable{{"deviceId", SystemInfo.deviceUniqueIdentifier},{"deviceModel", SystemInfo.deviceModel},{"deviceType", SystemInfo.deviceType},{"os", SystemInfo.operatingSystem}} );
		
		if(SWProjectSettings.androidVersion == AndroidVersion.Amazon)
		{
			addData.Add("androidVersion","AMAZON");
		}
		else
		{
			addData.Add("androidVersion","GOOGLE PLAY");
		}
		
		if( string.IsNullOrEmpty(Application.persistentDataPath) )
		{
			addData.Add("usesHCPDP",true);
		}
		
		if(SWProjectSettings.androidVersion == AndroidVersion.Playphone)
		{
			addData.Add("publisher","PUB_PLAYPHONE");
		}
		else
		{
			addData.Add("publisher","PUB_NORDERO");
		}
		
		addData.Add("options", SWGM.shared.GetOptionsData());
		
		htData.Add("data", addData);
		
		// The timer is started with a description of this request and stopped first thing in the
		// response callback, before the reply is handled.
		gsc.StartTimer(new Hashtable{{"@class", ".LogEventRequest"}, {"eventKey", "EVT_CHECKVERSIONS"}});
		
		gsc.SendAsyncEventRequest("EVT_CHECKVERSIONS", htData, (response) => 
		{
			Hashtable ret = GameSparksController.DictionaryToHashtable(response);
			
			gsc.StopTimer();
			
			// Common response handling runs on every reply, error or not.
			gsc.HandleCommonResponse(ret);

			// A false result counts as an error: server messages are still shown, but
			// CheckClientVersion is skipped, so neither version event is broadcast.
			if(!windowManager.HandleErrorWindow(ret , gameObject, "GameSparks_GetVersions"))
			{
				SWDebug.Log("Error:"+ret.toJson());
				windowManager.HandleSWMessagesWindow(ret);
				// don't return here!
			}
			else
			{
				// scriptData carries the server's values; when it is missing, only an error is
				// logged, and CheckClientVersion then sees whatever serverClientVersion held
				// before.
				Hashtable htScriptData = (Hashtable) ret["scriptData"];
				
				if(htScriptData!=null)
				{		
					windowManager.HandleSWMessagesWindow(ret);
					
					// This value is what CheckClientVersion tests through isClientVersionUpToDate;
					// a null leaves the previous value in place.
					string clientVersion = (string) htScriptData["clientVersion"];
					if(clientVersion!=null)
					{
						SWGM.shared.serverClientVersion = clientVersion;
					}
					else
					{
						SWDebug.LogError("serverside client version is null");
					}
					
					// Tracking ids are only overwritten when the server sends them.
					if(htScriptData.ContainsKey("MPAId"))
						SWTracking.MOB_PARTNER_AppId = SWHelper.SafeStringCast(htScriptData["MPAId"]);
						
						
					if(htScriptData.ContainsKey("MPCId"))
						SWTracking.MOB_PARTNER_CampaignId = SWHelper.SafeStringCast(htScriptData["MPCId"]);
					
					if(htScriptData.ContainsKey("maxTimeout"))
					{
						GameSparksUnity gsu = GameSparksController.current.gsu;
						if(gsu != null)
						{
							GameSparks.Platforms.PlatformBase pbase = gsu.GetComponent<GameSparks.Platforms.PlatformBase>();
							if(pbase !=null)
							{
								// maxTimeout arrives in milliseconds and is turned into whole
								// seconds, truncated by the int cast: 15000 gives 15, 1500 gives
								// 1, and anything below 1000 gives 0.
								pbase.RequestTimeoutSeconds = (int) (SWHelper.SafeIntCast(htScriptData["maxTimeout"])*0.001f);
							}
							else
							{
								Debug.Log("Platformbase is null!");
							}
						}
						else
						{
							Debug.Log("GameSparksUnity is null!");
						}
					}
					
					// The download manager is prepared only when the server lists bundles to
					// update, using the server's assetVersion; CheckAssetBundleVersion later reads
					// its needsDownload flag.
					Hashtable htAssetBundleUpdateList = (Hashtable) htScriptData["abUpdate"];
					if(htAssetBundleUpdateList!=null)
					{
						int assetversion = SWHelper.SafeIntCast(htScriptData["assetVersion"]);
						rdm.PrepareDownload(htAssetBundleUpdateList,assetversion);
					}
				}
				else
				{
					SWDebug.LogError("Download Versions: scriptData is null");
				}
				
				CheckClientVersion();
			}
		}, false );
	}	
		
	/// <summary>
	/// Marked obsolete; the live path is GameSparks_GetVersions, whose payload and response
	/// handling this repeats.
	/// </summary>
	[System.Obsolete("Obso since gamesparks V5")]
	IEnumerator DownloadVersions()
	{
		Hashtable htData =  new Hashtable();
		if(SWGM.shared.isLowSpecsVersion)
		{
			htData.Add("clientVersion",SWGM.shared.clientVersion + SWGM.constants.clientLowSpecSuffix);
		}
		else
		{
			htData.Add("clientVersion",SWGM.shared.clientVersion);
		}
		SWDebug.Log("Current Asset Version:" + SWGM.shared.currentAssetVersion);
		htData.Add("assetVersion",SWGM.shared.currentAssetVersion);
		
		
		Hashtable addData = new Hashtable
		{
			{"language",SWHelper.GetLanguageCodeString(Application.systemLanguage)},
			{"os",gsc.platform},
			{"tzoffset",(SWHelper.timezoneOffsetInMilliseconds())},
			{"device", new Hashtable{
			{"deviceId",SystemInfo.deviceUniqueIdentifier},
			{"deviceModel",SystemInfo.deviceModel},
			{"deviceType",SystemInfo.deviceType},
			{"os",SystemInfo.operatingSystem}
			}}
		};
		
		if(SWProjectSettings.androidVersion == AndroidVersion.Amazon)
		{
			addData.Add("androidVersion","AMAZON");
		}
		else
		{
			addData.Add("androidVersion","GOOGLE PLAY");
		}
		
		if( string.IsNullOrEmpty(Application.persistentDataPath) )
		{
			addData.Add("usesHCPDP",true);
		}
		
		if(SWProjectSettings.androidVersion == AndroidVersion.Playphone)
		{
			addData.Add("publisher","PUB_PLAYPHONE");
		}
		else
		{
			addData.Add("publisher","PUB_NORDERO");
		}
		
		addData.Add("options", SWGM.shared.GetOptionsData());
		
		htData.Add("data",addData);

        Hashtable ret = null;
			
		if(!windowManager.HandleErrorWindow(ret , gameObject, "GameSparks_GetVersions"))
		{
			SWDebug.Log("Error:"+ret.toJson());
			windowManager.HandleSWMessagesWindow(ret);
			// don't return here!
		}
		else
		{
			Hashtable htScriptData = (Hashtable) ret["scriptData"];
			
			if(htScriptData!=null)
			{		
				windowManager.HandleSWMessagesWindow(ret);
				
				string clientVersion = (string) htScriptData["clientVersion"];
				if(clientVersion!=null)
				{
					SWGM.shared.serverClientVersion = clientVersion;
				}
				else
				{
					SWDebug.LogError("serverside client version is null");
				}
				
				if(htScriptData.ContainsKey("MPAId"))
					SWTracking.MOB_PARTNER_AppId = SWHelper.SafeStringCast(htScriptData["MPAId"]);
					
					
				if(htScriptData.ContainsKey("MPCId"))
					SWTracking.MOB_PARTNER_CampaignId = SWHelper.SafeStringCast(htScriptData["MPCId"]);
				
				if(htScriptData.ContainsKey("maxTimeout"))
				{
					GameSparksUnity gsu = GameSparksController.current.gsu;
					if(gsu != null)
					{
						GameSparks.Platforms.PlatformBase pbase = gsu.GetComponent<GameSparks.Platforms.PlatformBase>();
						if(pbase !=null)
						{
							pbase.RequestTimeoutSeconds = (int) (SWHelper.SafeIntCast(htScriptData["maxTimeout"])*0.001f);
						}
						else
						{
							Debug.Log("Platformbase is null!");
						}
					}
					else
					{
						Debug.Log("GameSparksUnity is null!");
					}
				}
				
				Hashtable htAssetBundleUpdateList = (Hashtable) htScriptData["abUpdate"];
				if(htAssetBundleUpdateList!=null)
				{
					int assetversion = SWHelper.SafeIntCast(htScriptData["assetVersion"]);
					rdm.PrepareDownload(htAssetBundleUpdateList,assetversion);
				}
			}
			else
			{
				SWDebug.LogError("Download Versions: scriptData is null");
			}
	
			CheckClientVersion();
		}
		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// A serverClientVersion that is still null means no reply has set it, so a generic error alert
	/// is shown instead of a version event.
	/// </summary>
	void CheckClientVersion()
	{
		if(SWGM.shared.serverClientVersion == null)
		{
			windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
		}
		else if(SWGM.shared.isClientVersionUpToDate())
		{
			PlayMakerFSM.BroadcastEvent("VERSION VALID");
		}
		else
		{
			PlayMakerFSM.BroadcastEvent("VERSION INVALID");
		}
	}
	
	/// <summary>
	/// Reuses the VERSION VALID and VERSION INVALID events for asset bundles, driven by the
	/// download manager's needsDownload flag.
	/// </summary>
	void CheckAssetBundleVersion()
	{
		if(rdm.needsDownload)
		{
			PlayMakerFSM.BroadcastEvent("VERSION INVALID");
		}
		else
		{
			PlayMakerFSM.BroadcastEvent("VERSION VALID");
		}
	}
	
	
	
	/// <summary>
	/// Same pattern for bundles that should be on the device but are not: it broadcasts MISSES
	/// ASSETBUNDLE or DONE.
	/// </summary>
	void CheckMissingAssetBundles()
	{
		SWDebug.Log("Check Missing Bundles!");
		if(rdm.missesDownloadedAssetBundles)
		{
			SWDebug.Log("Misses A bundle!!!!!!! Init Download here!");
			PlayMakerFSM.BroadcastEvent("MISSES ASSETBUNDLE");
		}
		else
		{
			PlayMakerFSM.BroadcastEvent("DONE");
		}
	}
	
	void CheckInternetConnection()
	{
		StartCoroutine(CheckForInternetConnection());
	}
	
	/// <summary>
	/// Polls a ping each frame, adding Time.deltaTime, for up to 5 seconds. On timeout it builds an
	/// error table holding NO_INTERNETCONNECTION, passes it to HandleErrorWindow in the same shape
	/// as a server reply, and breaks. Because timeTaken then exceeds maxTime, DONE is not
	/// broadcast; a ping that finishes within the limit broadcasts DONE.
	/// </summary>
	IEnumerator CheckForInternetConnection()
    {
        float timeTaken = 0f;
        float maxTime = 5f;
        Ping testPing = new Ping("8.8.8.8");
        
        timeTaken = 0f;
        while (!testPing.isDone)
        {
            timeTaken += Time.deltaTime;
            if (timeTaken > maxTime) // No internet connection
            {
				Hashtable htError = new Hashtable();
				htError.Add("NO_INTERNETCONNECTION",0);
				Hashtable htFakedResult = new Hashtable();
				htFakedResult.Add("error",htError);
				windowManager.HandleErrorWindow(htFakedResult,gameObject,"CheckInternetConnection");
                break;
            }
            yield return null;
        }
        if(timeTaken <= maxTime) // compare values for connection
        {
			PlayMakerFSM.BroadcastEvent("DONE");
            Debug.Log("Pinging 8.8.8.8 is ok!");
        }
		
		yield return null;
    }

	void InitDownloadMissingAssetBundles()
	{
		// Activated first, since Awake left the download manager inactive.
		rdm.gameObject.SetActive(true);
		rdm.DownloadMissingResources();
	}
	
	void InitDownloadAssetBundles()
	{
		rdm.gameObject.SetActive(true);
		rdm.StartDownload();
	}
	
}
