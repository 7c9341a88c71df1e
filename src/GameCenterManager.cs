// Game Center Manager for log in, identity verification, and GameSparks integration

using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections;
using GameSparks.Core;
using GameSparks.Api.Requests;
using UnityEngine;

/// <summary>
/// Singleton that tracks the local game-centre login and links or unlinks it with the GameSparks
/// account.
/// </summary>
public class GameCenterManager : MonoBehaviour
{
	private static string playerId;
	private static string displayName;
	private bool changedPassword = false;

    // Our one and only GameCenter instance.
    private static GameCenterManager _instance = null;
	
	public static event Action<bool> GamesSparksConnectStatusChanged;

    // Returns our one and only instance. If it is null an existing one is looked up in the scene.
    public static GameCenterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameCenterManager>();
            }

            return _instance;
        }
    }

    // Indicates if the player is authenticated with GameCenter.
    public static bool isAuthenticated
    {
        get
        {
            // If there's no instance, return false.
            if (_instance == null)
            {
                Debug.LogError("There's no gamecentermanager!");
                return false;
            }

            // Authenticated means a player id arrived from the last authentication event; a failed
            // authentication clears it.
            return playerId != null;
        }
    }
	
    void Awake()
    {
        // If we already exists or we are no longer the first created we make sure there's only one GameCenterManager!
        if (_instance != null && _instance != this && FindObjectsOfType(GetType()).Length > 1)
        {
            // Always print a warning if we're actively destroying one of this object since this only happens when we
            // already have an active one.
            Debug.LogWarning("Destroying GameCenterManager: Only one per scene allowed!");
            Destroy(gameObject);
            return;
        }

        // If our _instance isn't set we assume this is the first active one.
        if (_instance == null)
        {
            _instance = this;
        }

        // Prevents GameCenterManager from getting destroyed when switching scenes.
        DontDestroyOnLoad(this);

        // We want to have the GameCenterEvents within the scene. If it is not attached to the GameCenterManager, we log an error.
        if (GetComponentInChildren<GameCenterEvents>() == null || GetComponentInChildren<GameCenterEvents>().name != "GameCenterEvents") {
            Debug.LogError("Please attach an GameObject called 'GameCenterEvents' with a GameCenterEvents-component to your GameCenterManager!");
        }
    }

    void OnEnable()
    {
        // register to events from GameCenter.
        GameCenterEvents.authenticationChangedPlayerDidAthenticateWithPlayerID += OnDidAuthenticateWithPlayerId;
        GameCenterEvents.authenticationChangedPlayerDidNotAthenticate += OnDidNotAuthenticate;
        GameCenterEvents.identityVerificationSignatureCreated += OnDidCreateIdentityVerificationSignature;
        GameCenterEvents.identityVerificationSignatureCreationFailed += OnDidCreateIdentityVerificationSignatureFailed;
    }

    void OnDisable()
    {
        // unregister when we're going to be disabled.
        GameCenterEvents.authenticationChangedPlayerDidAthenticateWithPlayerID -= OnDidAuthenticateWithPlayerId;
        GameCenterEvents.authenticationChangedPlayerDidNotAthenticate -= OnDidNotAuthenticate;
        GameCenterEvents.identityVerificationSignatureCreated -= OnDidCreateIdentityVerificationSignature;
        GameCenterEvents.identityVerificationSignatureCreationFailed -= OnDidCreateIdentityVerificationSignatureFailed;
    }

    void OnDidAuthenticateWithPlayerId(string playerID)
    {
        Debug.Log("User authenticated:" + playerID);
        playerId = playerID;
        displayName = GameCenter.GetDisplayName();
    }

    void OnDidNotAuthenticate()
    {
        Debug.Log("User didn't authenticate");
        playerId = null;
    }

    /// <summary>
    /// Sends the game-centre signature to GameSparks so the backend can verify the identity and
    /// connect it to the current player.
    /// </summary>
    void OnDidCreateIdentityVerificationSignature(string publicUrl, string signature, string salt, string timestamp)
    {
    	SWDebug.Log("VerificationStuff:" +
    				"\npublic Url:" + publicUrl +
    				"\nTimestamp:" + timestamp);

        // login using GameCenter-authentication
        GameSparksController gsc = GameSparksController.current;
        
        Hashtable reqData = new Hashtable();
        reqData.Add("@class", ".GameCenterConnectRequest");
        reqData.Add ("doNotLinkToCurrentPlayer", false);
        reqData.Add ("errorOnSwitch", false);
        reqData.Add ("switchIfPossible", false);
        reqData.Add ("syncDisplayName", false);
        reqData.Add ("externalPlayerId", playerId);
        reqData.Add ("publicKeyUrl", publicUrl);
        reqData.Add ("salt", salt);
        reqData.Add ("signature", signature);
        // long.Parse throws on a non-numeric timestamp, and the request is then never sent.
        reqData.Add ("timestamp", long.Parse(timestamp));
        // Falls back to the stored user name when the game centre gave no display name.
        reqData.Add ("displayName", displayName != null ? displayName : SWUserData.shared.DisplayName);
        
        gsc.SendAsyncRequest(reqData, delegate (IDictionary<string, object> obj) { 
        	Hashtable resData = GameSparksController.DictionaryToHashtable(obj); 
        	gsc.HandleCommonResponse(resData);
			// On error the progress indicator stays up and account data is not updated.
			if (!WindowManager.current.HandleErrorWindow(resData) )  return; // Something went wrong, error window get displayed
			WindowManager.current.HideProgressIndicator();
						
			SWUserData.shared.UpdateAccountData(resData);
			if (GamesSparksConnectStatusChanged != null)
			{
				GamesSparksConnectStatusChanged (SWUserData.shared.HasRegisteredGameCenterWithGameSparks);
			}
						
        	return; });
        
    }

    void OnDidCreateIdentityVerificationSignatureFailed(string error)
    {
        SWDebug.Log("SignatureVerificationFailedError:" + error);
        WindowManager.current.ShowAlertWindow(AlertWindowType.errorCode, null, null, null, 12);
        WindowManager.current.HideProgressIndicator();
    }

	// Use this for initialization
    void Start()
    {
        GameCenter.AuthenticateLocalUser();
    }
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// The connect request is sent only once the signature event fires; on failure the handler
	/// above shows an error and hides the indicator.
	/// </summary>
	public void ConnectWithGameSparks()
	{
		WindowManager.current.ShowProgressIndicator();
		GameCenter.GenerateIdentityVerificationSignature();
	}
	
	public void DisconnectWithGameSparks()
	{
		WindowManager.current.ShowProgressIndicator();
		GameSparksController gsc = GameSparksController.current;
		
		Hashtable reqData = new Hashtable();
        reqData.Add("@class", ".SocialDisconnectRequest");
        reqData.Add ("systemId", "GC");
        
        gsc.SendAsyncRequest(reqData, delegate (IDictionary<string, object> obj) { 
        	Hashtable resData = GameSparksController.DictionaryToHashtable(obj); 
        	gsc.HandleCommonResponse(resData);
        	// An account with no password set cannot drop its game-centre link, so a password is
        	// set first and the disconnect retried once; changedPassword stops a second attempt
        	// looping.
        	if (!changedPassword && resData["error"] != null && ((Hashtable)resData["error"]).ContainsKey("password") && SWHelper.SafeStringCast (((Hashtable)resData["error"])["password"]).Equals ("NOT_SET"))
        	{
        		// facebook login, add your password to connect with gamecenter
        		Hashtable changeReqData = new Hashtable();
		        changeReqData.Add("@class", ".ChangeUserDetailsRequest");
		        changeReqData.Add ("displayName", SWUserData.shared.DisplayName);
		        changeReqData.Add ("newPassword", "PLACEHOLDER_PASSWORD");
		        
		        gsc.SendAsyncRequest(changeReqData, delegate (IDictionary<string, object> obj2) { 
		        	// Allow disconnect
		        	changedPassword = true;
		        	DisconnectWithGameSparks();
		        });
        	}
			else if (!WindowManager.current.HandleErrorWindow(resData) )  
			{
				// The flag is reset on every ending path so a later disconnect may retry the
				// password step.
				changedPassword = false;
				return; // Something went wrong, error window get displayed
			}
			else 
			{
				WindowManager.current.HideProgressIndicator();
							
				SWUserData.shared.UpdateAccountData(resData);
				if (GamesSparksConnectStatusChanged != null)
				{
					GamesSparksConnectStatusChanged(SWUserData.shared.HasRegisteredGameCenterWithGameSparks);
				}
				changedPassword = false;
			}
        	return; });
	}
}
