/*
 * Wraps the Facebook SDK: it initializes it, logs in, and after login can send the access token to
 * GameSparks as a connect request, reporting the outcome to a registered receiver object through
 * SendMessage. There are two callback slots. The logged-in callback
 * (GameObjectOnLoggedIn/MethodOnLoggedIn) fires right after login. The authentication receiver
 * (CBReceiver*) gets true or false once GameSparks answers, or false when a login fails. Several
 * outcomes are handed to Update through isSendCallbackReceiver, so the receiver is called on a
 * later frame rather than inside the SDK or request callback. The class also sends invitations and
 * app requests, reports sent invitations to GameSparks, and posts feed shares that can trigger a
 * follow-up GameSparks request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;

/// <summary>
/// Simple Facebook COntroller which is mainly processing the login and can send events to GameSparks
/// </summary>
public class FacebookController : MonoBehaviour
{
    /// <summary>
    /// When true, the next OnLoggedIn starts the GameSparks connect request and clears the flag.
    /// </summary>
    private bool facebookDoGamesparkFacebookAuthentication = false;
    public StartSceneController ssc;
    public GameSparksController gsc;
    /// <summary>
    /// Authentication receiver: the object, method name and argument used by SendCallbackReceiver.
    /// All three are cleared after one delivery.
    /// </summary>
    GameObject CBReceiverGameObject = null;
    string CBReceiverMethodName = null;
    object CBReceiverMethodParam = null;

    public bool initialized = false;
    /// <summary>
    /// Countdown in seconds started by Init. Update only logs when it runs out before SDK
    /// initialization finishes.
    /// </summary>
    private float timeDllLoad = 0;

    /// <summary>
    /// Logged-in callback, sent without an argument by OnLoggedIn when both object and method are
    /// set. Login overwrites both on each call, so a call without arguments clears them.
    /// </summary>
    GameObject GameObjectOnLoggedIn = null;
    string MethodOnLoggedIn = null;
    /// <summary>
    /// Set from SDK or request callbacks. Update delivers the authentication callback on its next
    /// frame and resets the flag.
    /// </summary>
    private bool isSendCallbackReceiver = false;

    /// <summary>
    /// When true, the next invitation report is marked as a suggestion. On success the proposed
    /// random friend is cleared and the leaderboard is refreshed. The flag is reset after each
    /// successful report.
    /// </summary>
    public bool inviteSingleFriendOnSuggestion = false;

    private static FacebookController _facebookController = null;
    /// <summary>
    /// Lazily finds the scene instance and caches it. The setter replaces or clears the cache.
    /// </summary>
    public static FacebookController current
    {
        get
        {
            if (_facebookController == null)
            {
                _facebookController = FindObjectOfType<FacebookController>();
            }
            return _facebookController;
        }

        set
        {
            _facebookController = value;
        }
    }

	public string editorAccessToken = "YOUR_FACEBOOK_ACCESS_TOKEN";
	public string facebookToken = string.Empty;

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Replaces any inspector value with the component on the same GameObject. All GameSparks
        // requests below go through it.
        gsc = GetComponent<GameSparksController>();
    }

    /// <summary>
    /// Query if the user is logged in (Has facebooks user friends)
    /// </summary>
    public bool IsLoggedIn {
        get{
            // "Logged in" here means the social leaderboard list has been filled, which is not the
            // SDK's FB.IsLoggedIn state.
            return SWUserData.shared.listSocialLeaderboard!=null;
        }
    }

    /// <summary>
    /// Initializes facebook, starts the login if succeeded 
    /// </summary>
    public void Init()
    {
        // A repeated Init skips the SDK and only rebroadcasts the initialized event to the
        // PlayMaker state machines.
        if (!initialized)
        {
            // wait for callback for some time!
            timeDllLoad = 10;
            // OnFacebookInitDone continues the flow. OnHideUnity only logs.
            FB.Init(OnFacebookInitDone, OnHideUnity, null);
        }
        else {
            PlayMakerFSM.BroadcastEvent("Facebook initialized");
        }
    }

    void OnFacebookInitDone()
    {
        initialized = true;
        timeDllLoad = 0f;
        SWDebug.Log("OnFacebookInitDone");

        // If the SDK restored a session and facebookLoginStarted is still set, the app was
        // restarted during a login. In that case GameSparks authentication is forced and the
        // receiver restarts the game, without broadcasting. Otherwise the logged-in callback
        // broadcasts the initialized event.
        if (FB.IsLoggedIn)
        {
            SWDebug.Log("Already logged in");
            if (SWGM.shared.facebookLoginStarted)
            {
                // App restart after login, force gamesparks authentication
                Debug.Log("Force facebook registration!");
                facebookDoGamesparkFacebookAuthentication = true;
                SetCallbackReceiver(this.gameObject, "Callback_RegistrationOnStartGame");
            }
            else {
                GameObjectOnLoggedIn = this.gameObject;
                MethodOnLoggedIn = "Callback_FBisLoggedInAndHasRegistered";
            }

            OnLoggedIn();
        }
        else
        {
            // Without a session the event is broadcast at once, and no login is attempted.
            PlayMakerFSM.BroadcastEvent("Facebook initialized");
        }
  
    }
    void Callback_FBisLoggedInAndHasRegistered()
    {
        PlayMakerFSM.BroadcastEvent("Facebook initialized");
    }

    /// <summary>
    /// Restarts whether or not authentication succeeded.
    /// </summary>
    void Callback_RegistrationOnStartGame(bool wasSuccessful)
    {
        Debug.Log("Restart Application");
        StartCoroutine(DelayedRestart());
    }

    IEnumerator DelayedRestart()
    {
        // The indicator is shown for 0.25 s and hidden, then one more frame passes before the
        // restart.
        GameSparksController.ShowActivityIndicator();
        yield return new WaitForSeconds(0.25f);
        GameSparksController.HideActivityIndicator();
        yield return null;
        StartSceneController.RestartGame();
    }

    void OnHideUnity(bool isGameShown)
    {
        SWDebug.Log("OnHideUnity:Showgame:" + isGameShown);
    }

    /// <summary>
    /// Forces the connect request even for a user already registered with GameSparks.
    /// </summary>
    public void LoginWithSubsequentGamesparkFacebookAuth()
    {
        facebookDoGamesparkFacebookAuthentication = true;
        Login();
    }

    /// <summary>
    /// Login to facebook
    /// </summary>
    public void Login(GameObject sender = null, string OnLoggedInCallbackMethod = null)
    {
        SWDebug.Log("FACEBOOK LOGIN");
        GameObjectOnLoggedIn = sender;
        MethodOnLoggedIn = OnLoggedInCallbackMethod;
        // Users not yet registered with GameSparks get the connect request after login. The flag
        // is only ever set here, so a flag set earlier by LoginWithSubsequentGamesparkFacebookAuth
        // is kept.
        if (!SWUserData.shared.HasRegisteredFacebookWithGameSparks)
        {
            facebookDoGamesparkFacebookAuthentication = true;
        }
        if (FB.IsLoggedIn)
        {
            Debug.Log("FB already logged in");
            OnLoggedIn();
        }
        else
        {

            // Marked before the SDK login dialog so that, after a restart mid-login,
            // OnFacebookInitDone can detect it. LoginCallback and OnLoggedIn clear it.
            SWGM.shared.facebookLoginStarted = true;
			FB.Login("email,public_profile, user_friends", LoginCallback);
        }
    }

    private void LoginCallback(FBResult result)
    {
        SWGM.shared.facebookLoginStarted = false;
        SWDebug.Log("FACEBOOK: LoginCallback:" + result.Error + " ID:"+FB.UserId);
        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            SWDebug.Log("FACEBOOK: no login");
            // A failed or cancelled login gives the receiver false on the next Update. Without a
            // receiver, nothing is reported.
            if (CBReceiverGameObject != null)
            {
                CBReceiverMethodParam = false;
                isSendCallbackReceiver = true;
            }
        }
    }

    private void OnLoggedIn()
    {
        SWDebug.Log("Logged in. ID: " + FB.UserId);
		// Stores the current SDK token in the public field. The connect request reads
		// FB.AccessToken directly.
		facebookToken = FB.AccessToken;
        if (facebookDoGamesparkFacebookAuthentication)
        {
            // The flag is cleared in the same call that starts the coroutine, so a second
            // OnLoggedIn does not send another request.
            StartCoroutine(Gamesparks_sendFacebookAuthenticationRequest());
            facebookDoGamesparkFacebookAuthentication = false;
        }
        SWGM.shared.facebookLoginStarted = false;
        if( GameObjectOnLoggedIn!=null && MethodOnLoggedIn!=null)
        {
            GameObjectOnLoggedIn.SendMessage(MethodOnLoggedIn);
        }
    }

    /// <summary>
    /// Sets the object which receives a callback if the user/gamesparks does authentication 
    /// </summary>
    /// <param name="receiver">Receiver.</param>
    /// <param name="methodName">Method name.</param>
    public void SetCallbackReceiver(GameObject receiver,string methodName)
    {
        // Only one receiver is kept, and a later call replaces a pending one.
        // CBReceiverMethodParam is not reset here.
        CBReceiverGameObject = receiver;
        CBReceiverMethodName = methodName;
    }

    void SendCallbackReceiver()
    {
        if (CBReceiverGameObject != null)
        {
            // A null parameter sends the message without an argument.
            if (CBReceiverMethodParam != null)
            {
                CBReceiverGameObject.SendMessage(CBReceiverMethodName, CBReceiverMethodParam);
            }
            else
            {
                CBReceiverGameObject.SendMessage(CBReceiverMethodName);
            }
            // Clearing makes each registration fire once. With no receiver set, the call does
            // nothing.
            CBReceiverGameObject = null;
            CBReceiverMethodName = null;
            CBReceiverMethodParam = null;
        }
    }

    IEnumerator Gamesparks_sendFacebookAuthenticationRequest()
    {
        // Starts a fresh coroutine every 0.5 s until gsc.isAvailable is true, with no retry limit.
        if (!gsc.isAvailable)
        {
            yield return new WaitForSeconds(0.5f);
            SWDebug.Log("Retry");
            StartCoroutine(Gamesparks_sendFacebookAuthenticationRequest());
        }
        else
        {
            SendFacebookAuthRequest();
            yield return new WaitForEndOfFrame();
        }
    }

    private void SendFacebookAuthRequest()
    {
        // Looked up once per request and captured by the response delegate.
        WindowManager WM = (WindowManager)GameObject.FindObjectOfType(typeof(WindowManager));
        Hashtable hashMsg = new Hashtable();
        // The GameSparks request type is given under the "@class" key.
        hashMsg.Add ("@class", ".FacebookConnectRequest");
        hashMsg.Add("accessToken", FB.AccessToken);
        gsc.StartTimer(hashMsg);
        gsc.SendAsyncRequest(hashMsg, delegate(IDictionary<string, object> obj)
        {
            gsc.StopTimer();
            Hashtable hashValues = GameSparksController.DictionaryToHashtable(obj);
            gsc.HandleCommonResponse(hashValues);

            // errorMode is passed to HandleErrorWindow as errorCode.
            int errorMode = 0;
            if (hashValues.ContainsKey("error"))
            {
                Hashtable errorHash = (Hashtable)hashValues["error"];
                // A REQUIRED error shows the error-code alert with code 3.
                if (errorHash.ContainsKey("REQUIRED"))
                {
                    errorMode = 3;
                }
            }
            // Check if error msg available 
            bool wasSuccessfull = WM.HandleErrorWindow(hashValues,null,null,errorCode:errorMode);
            // On failure the receiver gets false at once, inside the response callback. On
            // success, true is queued for Update.
            if (!wasSuccessfull)
            {
                // At this state, further failure handling is not really possible
                CBReceiverMethodParam = false;
                SendCallbackReceiver();
            }
            else
            {
                CBReceiverMethodParam = true;
                isSendCallbackReceiver = true;
            }

        });
    }

    void Update()
    {
        if (isSendCallbackReceiver)
        {
            SendCallbackReceiver();
            isSendCallbackReceiver = false;
        }
        // Only diagnostic: while SDK initialization is pending it counts down and logs once at
        // zero. It does not cancel or retry Init.
        if (!initialized && timeDllLoad > 0)
        {
            timeDllLoad -= Time.deltaTime;
            if (timeDllLoad <= 0f)
            {
                SWDebug.Log("Facebook dll not loaded!");
            }
        }
    }

    /// <summary>
    /// Overrides the countdown, which only runs while initialized is false.
    /// </summary>
    public void SetFBWaitTimer(float seconds)
    {
        timeDllLoad = seconds;
    }

    #region "Invite"
    /// <summary>
    /// Gets the invitable friends list.
    /// </summary>
    /// <param name="fbDelegate">Fb delegate.</param>
    public void GetInvitableFriendsList(FacebookDelegate fbDelegate=null)
    {
        // The default delegate collects every invitable friend id and opens the invitation dialog
        // for them.
        if (fbDelegate == null)
        {
            fbDelegate = FBInviteCallback;
        }
        if (FB.IsLoggedIn)
        {
			FB.API("/v2.0/me?fields=invitable_friends.fields(name,id,picture.width(50).height(50))", Facebook.HttpMethod.GET, fbDelegate);
        }
        else
        {
            // Without a session it starts a plain login and drops the request, so the caller must
            // ask again.
            Login();
            return;
        }
    }

    void FBInviteCallback(FBResult result)
    {
        SWDebug.Log("RESULT:" + result.Text);
        SWDebug.Log("ERROR:" + result.Error);
        // Expects a JSON object with invitable_friends.data. The id of each entry in that array is
        // collected.
        Hashtable htData = (Hashtable)SWMiniJSON.jsonDecode(result.Text);
        Hashtable htInvitableList = (Hashtable)htData["invitable_friends"];
        ArrayList arrayData = (ArrayList)htInvitableList["data"];
        if (arrayData != null)
        {
            ArrayList arrayAllFriendIds = new ArrayList();
            foreach (Hashtable imgFriend in arrayData)
            {
                arrayAllFriendIds.Add(SWHelper.SafeStringCast(imgFriend["id"]));
                
            }
            InviteFriendsFB2_0(arrayAllFriendIds);
        }
    }

    /// <summary>
    /// Invites the friends FB2_0.
    /// </summary>
    /// <param name="friendsList">Friends list.</param>
    public void InviteFriendsFB2_0(ArrayList friendsList = null)
    {
        // Filtered to friendsList, or the regular multi friend selector dialog when it is null
        string[] listFacebookIds = (friendsList!=null)?(string[])friendsList.ToArray(typeof(string)):null;
		
		// Opens the same dialog as InviteFriends. Results go to CallbackInviteFriends.
		FB.AppRequest(
			SWHelper.GetLocalizedString("facebook invitation message"),
			listFacebookIds,
			(List<object>)null,
			(string[])null,
			(int?)null,
			"{}",
			SWHelper.GetLocalizedString("facebook invitation title"),
			CallbackInviteFriends);

    }

    public void InviteFriends(ArrayList listFriends)
    {
		// listFriends must hold only strings, because ArrayList.ToArray(typeof(string)) throws
		// InvalidCastException otherwise.
		string[] listFacebookIds = (string[])listFriends.ToArray(typeof(string));

		FB.AppRequest(
			SWHelper.GetLocalizedString("facebook invitation message"),
			listFacebookIds,
			(List<object>)null,
			(string[])null,
			(int?)null,
			"{}",
			SWHelper.GetLocalizedString("facebook invitation title"),
			CallbackInviteFriends);
    }

    private void CallbackInviteFriends(FBResult result)
    {
        SWDebug.Log("FBRESULT:" + result.Text);
        // Errors are only logged and a cancelled dialog is ignored. Any other result is decoded
        // and reported to GameSparks.
        if (result.Error != null)
        {
            SWDebug.Log("Error:" + result.Error);
        }
        else
        {
            Hashtable htResult = (Hashtable)SWMiniJSON.jsonDecode(result.Text);
            bool isCancelled = htResult.ContainsKey("cancelled") && (bool)htResult["cancelled"];
            if (isCancelled)
            {
                return;
            }
            // Handle gamesparks invitation
            StartCoroutine(GameSparks_sendInviteFriendsRequestWhenReady(htResult));
        }
    }

    /// <summary>
    /// Waits in 0.5 s steps until GameSparks is available, like the connect request.
    /// </summary>
    private IEnumerator GameSparks_sendInviteFriendsRequestWhenReady(Hashtable htResult)
    {
        if (!gsc.isAvailable)
        {
            yield return new WaitForSeconds(0.5f);
            SWDebug.Log("Retry");
            StartCoroutine(GameSparks_sendInviteFriendsRequestWhenReady(htResult));
        }
        else
        {
            GameSparks_sendInviteFriendsRequest(htResult);
        }
    }
    private void GameSparks_sendInviteFriendsRequest(Hashtable htResult)
    {
        // "to" holds the recipient ids from the dialog result. A missing or empty list sends
        // nothing.
        ArrayList arraySuccessfulInvitedFriends = (ArrayList)htResult["to"];
        if (arraySuccessfulInvitedFriends != null && arraySuccessfulInvitedFriends.Count > 0)
        {
			Hashtable hashMsg = new Hashtable ();
			hashMsg.Add ("friends", arraySuccessfulInvitedFriends);
			if (inviteSingleFriendOnSuggestion) {
				hashMsg.Add ("isSuggestion", 1);
			}
			WindowManager.current.ShowProgressIndicator();

			gsc.StartEventTimer("EVT_INVITEFBFRIENDS");
			gsc.SendAsyncEventRequest("EVT_INVITEFBFRIENDS", hashMsg, delegate(IDictionary<string, object> obj) {
				gsc.StopTimer();

				// Handle Gamesparks Invitation Response:
				Hashtable hashValues = GameSparksController.DictionaryToHashtable(obj);
				gsc.HandleCommonResponse(hashValues);
				// On error, HandleErrorWindow receives this object, this method's name and
				// htResult, and the progress indicator is not hidden here.
				if( !WindowManager.current.HandleErrorWindow(hashValues,gameObject, "GameSparks_sendInviteFriendsRequest",htResult)) {
					return;
				}
				else {
					WindowManager.current.HideProgressIndicator();

					if (inviteSingleFriendOnSuggestion) {
						SWUserData.shared.randomFriendProposal = null;
						if(SWGM.shared.ssc!=null) {
							SWGM.shared.ssc.ForceLeaderboardUpdate();
						}
					}
					// Reset after every successful report, whether or not it was a suggestion.
					inviteSingleFriendOnSuggestion = false;

					// Successful call, update account data
					SWUserData.shared.UpdateAccountData(hashValues);
					// Invite friends always responds with an message box which contains the correct invited amount.
					WindowManager.current.HandleSWMessagesWindow(hashValues);
				}

			},false);
        }
    }
    #endregion

    #region "App Requests"
    /// <summary>
    /// Sends the app request.
    /// </summary>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    /// <param name="listFriends">Friends list.</param>
    /// <param name="sender">Sender.</param>
    /// <param name="callbackMethod">Callback method.</param>
    public void SendAppRequest(string title, string message, ArrayList listFriends, GameObject sender, string callbackMethod)
    {
        // The sender and method are stored until the dialog answers. A second request before that
        // replaces them.
        if (FB.IsLoggedIn)
        {
			string[] listFacebookIds = (string[])listFriends.ToArray(typeof(string));
			goAppRequestSender = sender;
			callbackAppRequest = callbackMethod;

			FB.AppRequest(
				message,
				listFacebookIds,
				(List<object>)null,
				(string[])null,
				(int?)null,
				"{}",
				title,
				CallbackAppRequest);
        }
        else
        {
            Login();
            return;
        }
    }

	/// <summary>
	/// Unlike SendAppRequest, there is no login check. The dialog is tied to an Open Graph action
	/// type and object.
	/// </summary>
	public void SendAppRequestWithObject(string title, string message, ArrayList listFriends, GameObject sender, string callbackMethod, string appObject, Facebook.OGActionType ogActionType)
	{
		string[] listFacebookIds = (string[])listFriends.ToArray(typeof(string));
		goAppRequestSender = sender;
		callbackAppRequest = callbackMethod;

		FB.AppRequest (
			message,
			ogActionType,
			appObject,
			listFacebookIds,
			"{}",
			title,
			CallbackAppRequest);
	}

    private void CallbackAppRequest(FBResult result)
    {
        // A cancelled dialog returns before the clearing below, so the stored sender and method
        // remain until a non-cancelled answer.
        Hashtable htResult = (Hashtable)SWMiniJSON.jsonDecode(result.Text);
        bool isCancelled = htResult.ContainsKey("cancelled") && (bool)htResult["cancelled"];
        if (isCancelled)
        {
            return;
        }
        if (goAppRequestSender != null && callbackAppRequest != null)
        {
            goAppRequestSender.SendMessage(callbackAppRequest);
        }
        goAppRequestSender = null;
        callbackAppRequest = null;
    }

    GameObject goAppRequestSender = null;
    string callbackAppRequest = null;
    #endregion

    #region "Share"

    /// <summary>
    /// Results of FB.Feed
    /// </summary>
    /// <param name="response"></param>
    private void ShareCallback(FBResult response)
    {
        // A cancelled share sends nothing. _onShareCallbackGSRequest is not cleared after sending,
        // so it is reused until ShareMessage replaces it.
        Hashtable htResult = (Hashtable)SWMiniJSON.jsonDecode(response.Text);
        bool isCancelled = htResult.ContainsKey("cancelled") && (bool)htResult["cancelled"];
        if (isCancelled)
        {
            return;
        }
        SWDebug.Log(response.Text);

        if (_onShareCallbackGSRequest != null)
        {
            gsc.SendAsyncRequest(_onShareCallbackGSRequest, delegate(IDictionary<string, object> obj)
            {
                Hashtable hashValues = GameSparksController.DictionaryToHashtable(obj);
                gsc.HandleCommonResponse(hashValues);
                // Check if error msg available 
                bool wasSuccessfull = WindowManager.current.HandleErrorWindow(hashValues);
                if (!wasSuccessfull)
                {
                    return;
                }
                    SWUserData.shared.UpdateAccountData(hashValues);
                    WindowManager.current.HandleSWMessagesWindow(hashValues);

            });
        }
    }
    Hashtable _onShareCallbackGSRequest = null;

    /// <summary>
    /// Share Message, reward user if successful (WIP)
    /// </summary>
    /// <param name="htData"> 
    /// is used to parse all required data
    /// </param>
    public void ShareMessage(Hashtable htData)
    {
        // With both linkdescription and descplaceholder, the localized description has its
        // placeholders replaced from the descplaceholder table. With only linkdescription it is
        // localized as is. Otherwise it is empty.
        string description = (htData.ContainsKey("linkdescription") && htData.ContainsKey("descplaceholder")) ? SWHelper.GetLocalizedPlaceholderExchangedString(SWHelper.SafeStringCast(htData["linkdescription"]), (Hashtable)htData["descplaceholder"]) : ((htData.ContainsKey("linkdescription") ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htData["linkdescription"])) : string.Empty));
        // The link defaults to the configured Facebook site URL. A missing link name or picture
        // becomes an empty string.
        ShareMessage((htData.ContainsKey("linkname")) ? SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htData["linkname"])) : string.Empty,
            description,
            (htData.ContainsKey("link")) ? SWHelper.SafeStringCast(htData["link"]) : SWGM.constants.URL_facebookSite,
            (htData.ContainsKey("picturelink")) ? SWHelper.SafeStringCast(htData["picturelink"]) : string.Empty,
            (htData.ContainsKey("gscallback")) ? (Hashtable)htData["gscallback"] : null);
    }

    /// <summary>
    /// Share Message, reward user if successful (WIP)
    /// </summary>
    /// <param name="linkname">Linkname displayed in Headline</param>
    /// <param name="linkdescription">The description. the font is pretty small :D</param>
    /// <param name="link">The link onClick font the linkname to open. Our Site currently</param>
    /// <param name="picturelink">The picture which appears</param>
    /// <param name="onCallbackGameSparksRequest">GameSparks request sent after a successful share</param>
    public void ShareMessage(string linkname, string linkdescription, string link, string picturelink, Hashtable onCallbackGameSparksRequest=null)
    {
        // Without a session it starts a login and drops the share.
        if (!FB.IsLoggedIn)
        {
            Login();
            return;
        }

        // Nulls become empty strings before FB.Feed.
        if (linkname == null)
        {
            linkname = string.Empty;
        }
        if (linkdescription == null)
        {
            linkdescription = string.Empty;
        }
        if (link == null)
        {
            link = string.Empty;
        }
        if (picturelink == null)
        {
            picturelink = string.Empty;
        }

		FB.Feed (
			string.Empty, 
			link,
			linkname,
			string.Empty, 
			linkdescription, 
			picturelink, 
			string.Empty, 
			string.Empty, 
			string.Empty, 
			string.Empty,
			(List<object>)null,
			ShareCallback);
		
		// Checked after FB.Feed has been called. A request without "@class" is logged and
		// discarded, so no follow-up request is sent.
		if(onCallbackGameSparksRequest != null && !onCallbackGameSparksRequest.ContainsKey("@class")) {
			Debug.LogError("@class is missing in request!!!");
			onCallbackGameSparksRequest = null;
		}

        // Read by ShareCallback. It replaces any earlier request.
        _onShareCallbackGSRequest = onCallbackGameSparksRequest;
    }
    #endregion
}
