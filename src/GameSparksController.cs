using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Api;
using SimpleJson;

public class GameSparksController : MonoBehaviour
{
	private ArrayList listCallOnConnectCallbacks = new ArrayList();
	public bool connectionChecked = false;
	public bool isAvailable = false;
	private float timerWait = 0.0f;
	private bool incomingMessage = false;
	private Hashtable tempMessage;
	public static bool activityIndicatorIsActive = false;
	private bool becameAvailable = false;
	public string userId = null;
	private bool _tokenClaimed = false;

	public GameSparksUnity gsu;
	private bool registeredForPush = false;
	private float waitForConnect;
	private bool _gamesparksAvailable = false;
	private Hashtable htCurRequestData = null;
	private float timerRequest = 0f;
	private bool adRequested;
	private AdvertizingManager _adsManager;

	public GameSparksController()
	{

	}

	public void AddCallbackToCallOnConnectList( GameObject sender, string method, object parameter )
	{
		SWCallback callback = new SWCallback ();
		callback.sender = sender;
		callback.method = method;
		callback.parameter = parameter;
		listCallOnConnectCallbacks.Add (callback);
	}

	private void ProceedCallbacksOnConnectList()
	{
		if( listCallOnConnectCallbacks.Count > 0 )
		{
			foreach(SWCallback callback in listCallOnConnectCallbacks )
			{
				if( callback.parameter != null)
				{
					callback.sender.SendMessage( callback.method, callback.parameter );
				}
				else
				{
					callback.sender.SendMessage( callback.method );
				}
				SWDebug.Log( "CALL:" + callback.method );
			}
		}
		listCallOnConnectCallbacks.Clear ();
	}

    [Obsolete("AuthToken is obsolete!", true)]
    public string AuthToken
    {
        get
        {
            return null;
        }
    }

	static public GameSparksController current
	{
		get
		{
			return FindObjectOfType(typeof(GameSparksController))
					as GameSparksController;
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(this);
		
		// If a Connect of this object already exists..
		if (FindObjectsOfType(GetType()).Length > 1)
		{
			SWDebug.Log("Another GameSparksController found! Destroying!");
			DestroyImmediate(gameObject); // ..destroy this one
		}
	}

	// Use this for initialization
	void Start ()
	{
		gsu = GetComponent<GameSparksUnity>();

		GSMessageHandler._AllMessages += HandleGSMessageReceived;
		GS.GameSparksAvailable += HandleGameSparksAvailable;
		GS.GameSparksAuthenticated += (obj) => 
		{
			SWDebug.Log("GameSparks AUTH:" + obj);
		};

		#if UNITY_ANDROID
		SWDebug.Log("ANDROID!");
	    Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		if( SWGM.shared.pushToken != null )
		{
			_tokenClaimed = true;
		}
		if (SWProjectSettings.androidVersion == AndroidVersion.Amazon) {
						if (SWAmazonADMPlugin.IsAvailable ()) {
								Debug.Log ("ADM is available on this device!");

								// Initialize the plugin:
								// You should call on each app initialization
								SWAmazonADMPlugin amazonDeviceMessagingPlugin = SWAmazonADMPlugin.Initialize ();
		
								// Set the events' event handlers
								amazonDeviceMessagingPlugin.On_Registered += new SWAmazonADMPlugin.Registered (OnADMRegistered);
								amazonDeviceMessagingPlugin.On_RegistrationError += new SWAmazonADMPlugin.RegistrationError (OnADMRegisteredError);
								amazonDeviceMessagingPlugin.On_Unregistered += new SWAmazonADMPlugin.Unregistered (OnADMUnregistered);

		
						} else {
								Debug.Log ("ADM not available on this device!");
						}
				} else {
			if ((SWProjectSettings.androidVersion == AndroidVersion.GooglePlay) ||
				(SWProjectSettings.androidVersion == AndroidVersion.Playphone && SWProjectSettings.playphoneStore == PlayphoneStore.GooglePlay)) {
				GCM.Initialize ();
			
				GCM.SetErrorCallback ((errorId) => {
					SWDebug.Log ("Error!!! " + errorId);
				});
			
				GCM.SetMessageCallback ((table) => {
					SWDebug.Log ("Message!!! " + table.ToString ());
				});
			
				GCM.SetUnregisteredCallback ((registrationId) => {
					Debug.Log ("Unregistered!!! " + registrationId);
				});
			
				GCM.SetDeleteMessagesCallback ((total) => {
					SWDebug.Log ("DeleteMessages!!! " + total);
				});
			
				GCM.SetRegisteredCallback ((registrationId) => {
					SWDebug.Log ("Registered!!! " + registrationId);
					if (GCM.IsRegisteredOnServer () == false) {
						SendPushRegistrationRequest (registrationId);
					}
					_tokenClaimed = true;
				});
			}
				}
	    
		#endif
	}
		
	private void OnADMRegistered( string registrationId )
	{
		SendPushRegistrationRequest (registrationId);
		_tokenClaimed = true;
	}
	
	private void OnADMRegisteredError( string error )
	{
		Debug.Log ( "ADM Error:" + error );
	}
	
	private void OnADMUnregistered( string registrationId )
	{
		Debug.Log ( "ADM Unregistered:" + registrationId );
	}

	/*
	 * Set the amount of time (in seconds) to wait until the connection check gets cancelled
	 */
	public void SetWaitTimer( float seconds )
	{
		waitForConnect = seconds;
	}

	// Update is called once per frame
	void Update ()
	{
		if (timerWait > 0.0f)
		{
			if( isAvailable && Authenticated() )
			{
				timerWait = 0.0f;
				PlayMakerFSM.BroadcastEvent( "GameSparks: AVAILABLE" );
				SWDebug.Log( "GS: LOGGED IN WITHIN 5 secs" );
			}
			else if( isAvailable == false )
			{
				timerWait = 0.0f;
				PlayMakerFSM.BroadcastEvent( "GameSparks: NOT AVAILABLE" );
				SWDebug.Log( "GS: Not AVAILABLE!" );
			}
			else
			{
				timerWait -= Time.deltaTime;
				if( timerWait <= 0.0f )
				{
					SWDebug.Log( "GS: Not AUTHENTICATED AFTER 5 SECONDS!" );
					PlayMakerFSM.BroadcastEvent( "GameSparks: NOT AVAILABLE" );
				}
			}
		}
		if (waitForConnect > 0.0f)
		{
			waitForConnect-=Time.deltaTime;
			if( waitForConnect <= 0.0f )
			{
				// Display error message
				Debug.Log("GameSparks available " + GS.Available);
				if( GS.Available == false )
				{
					WindowManager.current.ShowAlertWindow( AlertWindowType.notConnectedToServer, this.gameObject, "SetWaitTimer", 10.0f );
				}
			}
		}
		if( incomingMessage )
		{
			SWGM.shared.handleGameSparksMessage(tempMessage);
			incomingMessage = false;
		}
		if( becameAvailable )
		{
			if ( !registeredForPush )
			{
				//Google or playphone with google play services
				if ( SWProjectSettings.androidVersion == AndroidVersion.GooglePlay || 
					(SWProjectSettings.androidVersion == AndroidVersion.Playphone && SWProjectSettings.playphoneStore == PlayphoneStore.GooglePlay)) 
				{
					if (GCM.IsRegisteredOnServer () == false && GCM.IsRegistered () == true) 
					{
						SWDebug.Log("Unregister");
						GCM.Unregister ();
					}
					
					if (GCM.IsRegisteredOnServer () == false) 
					{
						SWDebug.Log("Register GCM");
						StartCoroutine( delayedPushRegistrationRequest() );
					}
				} 
				else if ( SWProjectSettings.androidVersion == AndroidVersion.Amazon &&  SWAmazonADMPlugin.IsAvailable () )
				{
					StartCoroutine( delayedPushRegistrationRequest() );
				} 
				registeredForPush = true;
			}

			if( isAvailable && SWGM.shared.ssc != null && SWGM.shared.ssc.accountDetailsGathered )
			{
				ProceedCallbacksOnConnectList();
				SWGM.shared.ssc.OnGameSparksConnected();
			}
			becameAvailable = false;
		}
	}
	
	private IEnumerator delayedPushRegistrationRequest() {
		yield return new WaitForSeconds(5);
		
		if (SWProjectSettings.androidVersion == AndroidVersion.GooglePlay ||
			(SWProjectSettings.androidVersion == AndroidVersion.Playphone && SWProjectSettings.playphoneStore == PlayphoneStore.GooglePlay)) {
			//Register on GCM
			GCM.Register (SWTracking.GCM_SENDER_ID);
		} else if (SWProjectSettings.androidVersion == AndroidVersion.Amazon) {
			//Register on Amazon ADM
			SWAmazonADMPlugin.Register ();
		}
		
		yield return null;
	}
			
	void FixedUpdate ()
	{
	}

	private void HandleGSMessageReceived(GSMessage e)
	{
		tempMessage = DictionaryToHashtable(e.JSONData);
		incomingMessage = true;
	}

	private void HandleGameSparksAvailable(bool available)
	{
		SWDebug.Log( "Response:" + available );

		connectionChecked = true;
		waitForConnect = 0.0f;

		isAvailable = available;
		timerWait = 5.0f;
		becameAvailable = true;
		if (adRequested == true && isAvailable == true) 
		{
			GamesparksReconnectedAfterAdGotDismissed();
		}
	}

	public void SetAuthToken()
	{
		SWDebug.LogError( "DEPRECATED:Set AuthToken()" );
	}

	public bool UserIsAuthenticated()
	{
		return Authenticated ();
	}

	public bool Authenticated()
	{
		return GS.Authenticated;
	}

	/*
	 * Used to track the request duration. Do not use for generic things besides LogEventRequest!
	 */
	public void StartTimer( string className )
	{
		Hashtable h = new Hashtable ();
		h.Add ("@class", className);
		StartTimer (h);
	}
	
	/*
	 * Used to track the request duration. Do not use for generic things besides LogEventRequest!
	 */
	public void StartTimer( Hashtable dictRequest )
	{
		timerRequest = Time.realtimeSinceStartup;
		htCurRequestData = dictRequest;
	}

	/*
	 * Used to track the request duration. Do not use for generic things besides LogEventRequest!
	 */
	public void StartEventTimer( string eventKey )
	{
		Hashtable h = new Hashtable ();
		h.Add ("@class", ".LogEventRequest");
		h.Add ("eventKey", eventKey);
		StartTimer(h);
	}

	/*
	 *	This function sends the request duration to server depending on the request class or event key
	 */
	public void StopTimer()
	{
		if (htCurRequestData != null) {
			int duration = Mathf.CeilToInt((Time.realtimeSinceStartup - timerRequest) * 1000);

			Hashtable h = new Hashtable ();
			h.Add ("requestTimeMS", duration);

			string requestId = SWHelper.SafeStringCast(htCurRequestData["@class"]);
			if( requestId != null )
			{
				if (requestId.Equals(".LogEventRequest"))
				{				
					requestId += ":" + SWHelper.SafeStringCast(htCurRequestData["eventKey"]);
				}
				SWTracking.trackEvent("GameSparks:ResponseTimes:" + requestId , (float) duration);
			}
		}
		//Reset
		htCurRequestData = null;
	}

	public void SendAsyncDismissMessageRequest( string messageId )
	{
		new DismissMessageRequest()
			.SetMessageId( messageId )
				.Send((res) => {
		});
	}

	public void SendPushRegistrationRequest( string tokenId )
	{
		#pragma warning disable
		IDictionary<string, object> data = new Dictionary<string, object>();
		data.Add("@class", ".PushRegistrationRequest");
		if (SWProjectSettings.androidVersion == AndroidVersion.Amazon) {
			data.Add("deviceOS", "KINDLE");
		} else {
			data.Add("deviceOS", GS.GSPlatform.DeviceOS);
		}
		data.Add("pushId", tokenId);

		new CustomRequest(data).Send((response) => {
			IDictionary<string, object> d = response.JSONData;
			if ( d.ContainsKey("error") == false )
			{
				if ( SWProjectSettings.androidVersion == AndroidVersion.GooglePlay ||
					(SWProjectSettings.androidVersion == AndroidVersion.Playphone && SWProjectSettings.playphoneStore == PlayphoneStore.GooglePlay))
				{ 
					GCM.SetRegisteredOnServer( true );
				}
				SWGM.shared.pushToken = tokenId;
			}
		});
		#pragma warning restore
	}

	public void SendAsyncGetDownloadableResponse( string shortCode, Action<IDictionary<string, object>> callback )
	{
		new GetDownloadableRequest()
			.SetShortCode( shortCode )
				.Send((res) => {
			callback( res.JSONData );
		});
	}

	public void SendAsyncEventRequest( string eventKey, Hashtable data, Action<IDictionary<string, object>> callback, bool durable = false )
	{
		Hashtable request = new Hashtable ();
		request.Add ("@class", ".LogEventRequest");
		request.Add ("eventKey", eventKey);
		if( data != null )
		{
			SWHelper.MergeHashtables (request, data);
		}
		new CustomRequest(HashtableToDictionary(request))
			.SetDurable(durable)
				.Send((res) => {
			callback( res.JSONData );
		});
	}
	
	public void SendAsyncEventRequest( string eventKey, IDictionary<string, object> data, Action<IDictionary<string, object>> callback, bool durable = false )
	{
		Hashtable dataTable = DictionaryToHashtable (data);
		Hashtable request = new Hashtable ();
		request.Add ("@class", ".LogEventRequest");
		request.Add ("eventKey", eventKey);
		if( data != null )
		{
			SWHelper.MergeHashtables (request, dataTable);
		}
		new CustomRequest(HashtableToDictionary(request))
			.SetDurable(durable)
				.Send((res) => {
			callback( res.JSONData );
		});
	}

	public void SendAsyncRequest( Hashtable data, Action<IDictionary<string, object>> callback )
	{
		if (data.ContainsKey("@class") == false) {
			Debug.LogError ("@class is missing!");
		}
		IDictionary<string, object> d = new Dictionary<string, object>();
		if (data != null) {
			foreach (string key in data.Keys) {	
				if (data[key].GetType() == typeof(Hashtable)) {
					d.Add (key, HashtableToDictionary((Hashtable)data[key]));
				} else {
					d.Add (key, data[key]);
				}
			}
		}
		new CustomRequest(d)
			.Send((res) => {
			callback( res.JSONData );
		});
	}
	
	public void SendAsyncRequest( IDictionary<string, object> data, Action<IDictionary<string, object>> callback )
	{
		if (data.ContainsKey("@class") == false) {
			Debug.LogError ("@class is missing!");
		}

		new CustomRequest(data)
			.Send((res) => {
			callback( res.JSONData );
		});
	}

	public void PurchaseItemWithCurrencyAsync( string shortCode, int quantity, Action<IDictionary<string, object>> callback )
	{
		Hashtable itemData = SWVStoreData.shared.GetVirtualItemData (shortCode);
		if (itemData == null) {
			Debug.LogError ("Item not found in Virtual Item List:" + shortCode);
			return;
		}

		int curr2Cost = SWHelper.SafeIntCast (itemData ["currency2Cost"]);
		int curr3Cost = SWHelper.SafeIntCast (itemData ["currency3Cost"]);

		if (curr2Cost > 0) {
			PurchaseItemWithCurrencyAsync (shortCode, quantity, 2, callback);
		} else if (curr3Cost > 0) {
			PurchaseItemWithCurrencyAsync (shortCode, quantity, 3, callback);
		} else {
			PurchaseItemWithCurrencyAsync (shortCode, quantity, 1, callback);
		}
	}

	public void PurchaseItemWithCurrencyAsync( string shortCode, int quantity, int currencyType, Action<IDictionary<string, object>> callback )
	{
		new BuyVirtualGoodsRequest()
			.SetShortCode( shortCode )
				.SetQuantity( quantity )
				.SetCurrencyType(currencyType)
				.Send((res) => {
			callback( res.JSONData );
		});
	}

	public void PurchaseItemWithItemAsync( string scTarget, int quantity, string scSource, Action<IDictionary<string, object>> callback )
	{
		IDictionary<string, object> data = new Dictionary<string, object>();
		data.Add ("@class", ".LogEventRequest");
		data.Add ("eventKey","EVT_PVITEMWVI");
		data.Add ("scTarget", scTarget);
		data.Add ("scSource", scSource);
		data.Add ("quantity", quantity);
		
		SendAsyncRequest( data, callback);
	}

	public string platform
	{
		get{
			return ResourcesDownloadManager.GameSparksPlatformIdentifier;
		}
	}

	public static IDictionary<string, object> HashtableToDictionary( Hashtable table )
	{
		if (table == null) {
			return null;
		}
		IDictionary<string, object> d = new Dictionary<string, object>();
		foreach (string key in table.Keys) {	
			if (table[key].GetType() == typeof(Hashtable)) {
				d.Add (key, HashtableToDictionary((Hashtable)table[key]));
			} else {
				d.Add (key, table[key]);
			}
		}
		return d;
	}

	public static Hashtable DictionaryToHashtable( IDictionary<string, object> dict )
	{
		if (dict == null) {
			return null;
		}
		Hashtable table = new Hashtable();
		foreach (string key in dict.Keys) {	
			if( dict[key] == null )
			{
				table.Add(key, dict[key] );
			}
			else if (dict[key].GetType() == typeof(GSData) ) {
				table.Add (key, DictionaryToHashtable(((GSData)dict[key]).BaseData));
			} else if (dict[key].GetType() == typeof(List<object>)) {
				table.Add (key, ArrayListFromGenericList(((List<object>)dict[key])));
			} else if (dict[key].GetType() == typeof(IDictionary<string, object>) || dict[key].GetType() == typeof(Dictionary<string, object>)) {
				table.Add (key, DictionaryToHashtable((IDictionary<string, object>)dict[key]));
			} else if (dict[key].GetType() == typeof(JsonArray)) {
				table.Add (key, ArrayListFromJSONArray(((JsonArray)dict[key])));
			} else {
				table.Add (key, dict[key]);
			}
		}
		return table;
	}
	
	public static ArrayList ArrayListFromJSONArray( JsonArray array )
	{
		ArrayList list = new ArrayList ();
		foreach (object json in array) {
			if (json.GetType() == typeof(JsonObject)) {
				list.Add (DictionaryToHashtable((IDictionary<string, object>)json));
			} else if (json.GetType() == typeof(JsonArray)) {
				list.Add (ArrayListFromJSONArray ((JsonArray)json));
			} else {	
				list.Add (json);
			}
		}
		return list;
	}

	public static ArrayList ArrayListFromGenericList( List<object> array )
	{
		ArrayList list = new ArrayList ();
		foreach (object json in array) {
			if (json.GetType() == typeof(GSData)) {
				list.Add (DictionaryToHashtable (((GSData)json).BaseData ));
			} else if (json.GetType() == typeof(IDictionary<string, object>) || json.GetType() == typeof(Dictionary<string, object>)) {
				list.Add (DictionaryToHashtable ((IDictionary<string, object>)json));
			} else if (json.GetType() == typeof(List<object>)) {
				list.Add (ArrayListFromGenericList ((List<object>)json));
			} else if (json.GetType() == typeof(JsonObject)) {
				list.Add (DictionaryToHashtable((IDictionary<string, object>)json));
			} else if (json.GetType() == typeof(JsonArray)) {
				list.Add (ArrayListFromJSONArray ((JsonArray)json));
			} else {	
				list.Add (json);
			}
		}
		return list;
	}

	public void AdRequested()
	{
		adRequested = true;
		ShowActivityIndicator ();
	}

	public void AdGotDismissed()
	{
		if (isAvailable == false) {
			//Ad ended but GameSparks not available yet -> show timer
			ShowActivityIndicator ();
		} else {
			//Ad ended and GameSparks already available -> hide timer
			HideActivityIndicator ();
		}
	}

	private void GamesparksReconnectedAfterAdGotDismissed()
	{
		adRequested = false;
		HideActivityIndicator ();
	}
	
	public static void ShowActivityIndicator()
	{
		SWDebug.Log ("Show Activity Indicator");
		activityIndicatorIsActive = true;

		Handheld.StartActivityIndicator();
	}

	public static void InterruptActivityIndicator()
	{
		if (activityIndicatorIsActive == true)
		{
			Handheld.StopActivityIndicator();
		}
	}

	public static void ContinueActivityIndicator()
	{
		if (activityIndicatorIsActive == true)
		{
			Handheld.StartActivityIndicator();
		}
	}

	public static void HideActivityIndicator()
	{
		SWDebug.Log ("Hide Activity Indicator");
		Handheld.StopActivityIndicator();
		activityIndicatorIsActive = false;
	}

	public void HandleIncomingMessage()
	{
		if (SWGM.shared.ssc != null) {
			SWGM.shared.ssc.UpdateMessageNotification (tempMessage);
			MessageDisplayController.SetMessage( SWHelper.GetLocalizedString("youve got mail!") );
		}
	}

	private AdvertizingManager adsManager
	{
		get{
			if (_adsManager == null) 
			{
				_adsManager = AdvertizingManager.current;
			}
			return _adsManager;
		}
	}

	public void HandleCommonResponse( Hashtable htDict )
	{
		if ( htDict.ContainsKey( "scriptData" ) )
		{
			Hashtable _scriptData = (Hashtable)htDict["scriptData"];
			if( _scriptData != null)
			{
				if( _scriptData.ContainsKey( "swTracking"))
				{
					ArrayList arrayEvents = (ArrayList)_scriptData["swTracking"];
					foreach( Hashtable hEvent in arrayEvents )
					{
						if( hEvent.ContainsKey("event") && hEvent.ContainsKey("value") )
						{
							string value = SWHelper.SafeStringCast(hEvent["value"]);
							if( string.IsNullOrEmpty(value) == false )
							{
								SWTracking.trackEvent( SWHelper.SafeStringCast(hEvent["event"]), SWHelper.SafeFloatCast(value) );
								SWDebug.Log( "Event:" + SWHelper.SafeStringCast(hEvent["event"]) + " Value:" +SWHelper.SafeFloatCast(value) );
							}
							else
							{
								SWTracking.trackEvent( SWHelper.SafeStringCast(hEvent["event"]) );
								SWDebug.Log( "Event:" + SWHelper.SafeStringCast(hEvent["event"]) );
							}
						}
						else if( hEvent.ContainsKey("event") && hEvent.ContainsKey("currency") )
						{
							if( hEvent.ContainsKey("amount") == false )
							{
								Debug.LogWarning( "Event: " + SWHelper.SafeStringCast(hEvent["event"]) + ": amount is missing" );
							}
							else
							{
								SWTracking.trackBusinessEvent( SWHelper.SafeStringCast(hEvent["event"]), SWHelper.SafeStringCast(hEvent["currency"]), SWHelper.SafeIntCast(hEvent["amount"]) );
							}
						}
						else if( hEvent.ContainsKey("event") )
						{
							SWTracking.trackEvent( SWHelper.SafeStringCast(hEvent["event"]) );
							SWDebug.Log( "Event:" + SWHelper.SafeStringCast(hEvent["event"]) );
						}

					}
				}

				if( _scriptData.ContainsKey( "adjustTracking"))
				{
					ArrayList arrayAdjustEvents = (ArrayList)_scriptData["adjustTracking"];
					foreach( Hashtable hEvent in arrayAdjustEvents )
					{
						string eventToken = SWHelper.SafeStringCast(hEvent["event"]);
						int amount = SWHelper.SafeIntCast(hEvent["amount"]);
						Hashtable parameters = (Hashtable)hEvent["dictionary"];
						if( hEvent.ContainsKey( "amount" ) )
						{
							SWTracking.trackAdjustRevenueEvent(amount, eventToken, parameters  );
						}
						else
						{
							SWTracking.trackAdjustEvent( eventToken, parameters );
						}
					}
				}

				if( _scriptData.ContainsKey( "activeEvents" ) )
				{
					ArrayList array = (ArrayList)_scriptData["activeEvents"];
					if( array != null && array.Count > 0 )
					{
						SWGM.shared.SetActiveEvents(array);
					}
					else
					{
						SWGM.shared.SetActiveEvents(null);
					}
					SWGM.shared.RaiseEvent_UpdateActiveEvents();
				}

				if( _scriptData.ContainsKey( "updateDailyLeagueFinishedContests" ) )
				{
					SWUserData.shared.listDailyLeagueFinishedContests = (ArrayList)_scriptData["updateDailyLeagueFinishedContests"];
					if( SWGM.shared.ssc != null )
					{
						SWGM.shared.ssc.UpdateFinishedContestNotification();
						SWGM.shared.ssc.dailyLeagueFinishedContestController.ForceLeaderboardReset();
					}
				}

			    if( _scriptData.ContainsKey("closeWindow") )
				{
					string windowType = SWHelper.SafeStringCast( _scriptData["closeWindow"] );
					Type type = Type.GetType(windowType);
					Window window = (Window)FindObjectOfType(type);
					window.popOut();
				}
			}

			SWUserData.shared.UpdateActiveMissions( htDict );

			if( _scriptData != null && _scriptData.ContainsKey( "showProgressIndicator" ) )
			{
				if( (bool)_scriptData["showProgressIndicator"] == true)
				{
					WindowManager.current.ShowProgressIndicator();
				}
				else
				{
					WindowManager.current.HideProgressIndicator();
				}
			}

			if( adsManager != null )
			{
				adsManager.HandleAds(htDict);
			}

			//Display a downward sliding label with messages send over from gameSparks
			if( _scriptData != null && _scriptData.ContainsKey( "displayMessages" ) )
			{
				ArrayList array = (ArrayList)_scriptData["displayMessages"];
				if( array != null && array.Count > 0 )
				{
					MessageDisplayController.HandleDisplayMessages(array);
				}
			}	
		}
	}

	#pragma warning disable
	[Obsolete("Obso!")]
	public static string GetHtmlFromUri(string resource) 
	{
		//Nicht mehr suppored
		return null;
	}
	#pragma warning restore

}
