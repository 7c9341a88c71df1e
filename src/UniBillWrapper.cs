/*
 * Connects Unibill store purchases to GameSparks receipt validation. Start subscribes to Unibill
 * events and initialises the store. InitPurchase shows a progress indicator and starts a purchase.
 * purchaseCompleted stores the receipt, waits until GameSparks is available, then picks Amazon or
 * Google validation from the androidVersion setting. GameSparks_purchaseIosVirtualGood validates a
 * receipt passed in directly. On success, each path updates account data from the response, hides
 * the indicator and shows a thank-you window; errors go through HandleErrorWindow.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UniBillWrapper : MonoBehaviour
{
	//--singleton
	public static UniBillWrapper _ubw = null;
	/// <summary>
	/// Returns the cached instance. If none is cached, it finds one in the scene, and if that fails
	/// it creates a new GameObject carrying the component.
	/// </summary>
	public static UniBillWrapper current
	{
		get
		{
			if (_ubw == null)
			{
				_ubw = FindObjectOfType(typeof(UniBillWrapper)) as UniBillWrapper;
				if (_ubw == null)
				{
					GameObject go = new GameObject();
					_ubw = go.AddComponent<UniBillWrapper>();
				}
			}
			
			return _ubw;
		}
	}
	//---

	public String currentPurchaseShortCode;
	/// <summary>
	/// Receipts are only ever added here, one per completed purchase that has a receipt.
	/// </summary>
	private ArrayList purchasedReceiptMap = new ArrayList();
	/// <summary>
	/// Holds the last product id passed to InitPurchase.
	/// </summary>
	private string _tempProductId;

	/// <summary>
	/// Uses String.CompareTo, which is culture-sensitive. A non-string argument throws
	/// InvalidCastException at the cast.
	/// </summary>
	private class AlphabeticCompare : System.Collections.IComparer 
	{
		public int Compare(System.Object x, System.Object y) 
		{
			String a = (String)x;
			String b = (String)y;
			return a.CompareTo(b);
		}
	}
	
	void Awake ()
	{
		// On the Playphone Android build the wrapper removes its own GameObject.
		if(SWProjectSettings.androidVersion == AndroidVersion.Playphone)
		{
			Destroy(gameObject);
			return;
		}
	}
	
	void Start()
	{

		// The handlers are attached before Initialise so the ready event is not missed.
		Unibiller.onBillerReady += onInitialised;
		Unibiller.onPurchaseCompleteEvent += purchaseCompleted;
		Unibiller.onPurchaseFailed += purchaseFailed;
		// This calls "Initialise" on the Unibill Inventory.
		// Please remember to set your public key in the "Window->Unibill Inventory" menu.
		Unibiller.Initialise();
		
	}
	
	void OnDestroy ()
	{
		// It is very important to remember to deregister any delegates when this class is destroyed.
		Unibiller.onBillerReady -= onInitialised;
		Unibiller.onPurchaseCompleteEvent -= purchaseCompleted;
		Unibiller.onPurchaseFailed -= purchaseFailed;
	}
	
	void Update()
	{
	}

	//--
	private void onInitialised(UnibillState result) {
		Debug.Log("UNIBILL INIT: "+result);
	}

	//--
	private void purchaseCompleted(Unibill.PurchaseEvent purchaseEvent)
	{
		PurchasableItem item = purchaseEvent.PurchasedItem;
		if(item.receipt != null)
		{
			String json = item.receipt;
			purchasedReceiptMap.Add(json);
			StartCoroutine(RequestVirtualGoodPurchaseWhenGameSparksIsReady(json));
		}
		else
  		{
  			Debug.Log("ERROR: NO RECEIPT!");
  		}

		
	}

	//--
	private void purchaseFailed(Unibill.PurchaseFailedEvent purchaseFailedEvent)
	{
		PurchasableItem item = purchaseFailedEvent.PurchasedItem;
		// The indicator shown by InitPurchase is hidden on every failure. Cancellations are
		// tracked under a different event name than other failures.
		WindowManager.current.HideProgressIndicator();
		if(purchaseFailedEvent.Reason == Unibill.PurchaseFailureReason.UserCancelled)
		{
			SWTracking.trackEvent("UserBehavior:Purchase:Cancelled");
			SWDebug.Log("UNIBILL PURCHASE CANCELLED: "+item.name);
		}
		else
		{
			SWDebug.Log("UNIBILL PURCHASE FAILED: "+item.name);
			SWTracking.trackEvent("UserBehaviour:Purchase:Failed");
		}
	}

	//--
	IEnumerator RequestVirtualGoodPurchaseWhenGameSparksIsReady(String data)
	{
		// Polls every 0.5 s by starting a fresh coroutine each time, rather than looping, until
		// GameSparks reports it is available.
		if(GameSparksController.current.isAvailable == false)
		{
			yield return new WaitForSeconds(0.5f);
			SWDebug.Log("RETRY REQUEST InappPurchase");
			StartCoroutine(RequestVirtualGoodPurchaseWhenGameSparksIsReady(data));
		}
		else
		{
			// Every androidVersion value other than Amazon takes the Google path.
			if(SWProjectSettings.androidVersion == AndroidVersion.Amazon)
			{
				GameSparks_purchaseAmazonVirtualGood(data);
			}
			else
			{
				GameSparks_puchaseGoogleVirtualGood(data);
			}
		}
	}
	
	//--
	public void GameSparks_purchaseAmazonVirtualGood(string data)
	{
		if(data == null)
		{
			Debug.Log("Amazon Purchase Error: receipt is missing!");
		}

		// Only receiptId is read from the decoded receipt. It is paired with the user id from the
		// Amazon billing service.
		Hashtable ht = (Hashtable) SWMiniJSON.jsonDecode(data);
			
		GameSparksController gsc = GameSparksController.current;
		Hashtable reqData = new Hashtable();
		reqData.Add("userId", amazonUserId ); 
		reqData.Add("receiptId", SWHelper.SafeStringCast(ht["receiptId"])); 

		// The timer started here is stopped first thing in the response callback.
		gsc.StartEventTimer("EVT_AMAZONVERIFYPURCHASE");

		gsc.SendAsyncEventRequest("EVT_AMAZONVERIFYPURCHASE" ,reqData, new Action<IDictionary<string, object>>(
			(obj) =>{
				gsc.StopTimer();
								
				Hashtable dict = GameSparksController.DictionaryToHashtable(obj);
				gsc.HandleCommonResponse(dict);
		
				// A false result from HandleErrorWindow ends the flow after hiding the indicator;
				// true continues to the success steps.
				if(!WindowManager.current.HandleErrorWindow(dict))
				{
					WindowManager.current.HideProgressIndicator();
					return;
				}																					
						
				// The verification response's scriptData carries the product shortCode, which the
				// second step uses to grant the item.
				if(dict.ContainsKey("scriptData"))
				{
					Hashtable scriptData = (Hashtable)dict["scriptData"];
					String productShortCode = SWHelper.SafeStringCast(scriptData["shortCode"]);
					GameSparks_proceedAmazonPurchaseAfterSuccessfulReceiptVerification(productShortCode);
				}
				else
				{
					Debug.LogError("No scriptData!");
				}
			}
		), false);
	}
	
	//--
	private void GameSparks_proceedAmazonPurchaseAfterSuccessfulReceiptVerification(String productShortCode)
	{

		GameSparksController gsc = GameSparksController.current;
		// Second Amazon step: buys the verified item on GameSparks, then updates account data and
		// thanks the user.
		gsc.PurchaseItemWithCurrencyAsync(productShortCode,1, 6 ,new Action<IDictionary<string, object>>(
			(obj) =>{
				Hashtable dict = GameSparksController.DictionaryToHashtable(obj);
				gsc.HandleCommonResponse(dict);
				if(!WindowManager.current.HandleErrorWindow(dict))
				{
					WindowManager.current.HideProgressIndicator();
					return;
				}																					
				WindowManager.current.HideProgressIndicator();
				SWUserData.shared.UpdateAccountData(dict);
				ShowThankYouWindow();
			}
			));
	}

	//--
	/// <summary>
	/// Validates a Google Play purchase receipt with GameSparks
	/// and updates the account data on success.
	/// </summary>
	/// <param name="data">Raw purchase receipt.</param>
	public void GameSparks_puchaseGoogleVirtualGood(String data)
	{
		// The receipt JSON must hold the signed data under "json" and a "signature" entry. Both
		// are sent to GooglePlayBuyGoodsRequest.
		Hashtable ht = (Hashtable) SWMiniJSON.jsonDecode(data);
		SWDebug.Log("RAW GOOGLE DATA:"+data);
		SWDebug.Log("GOOGLE DATA:"+ht.toJson());
		String signedData = SWHelper.SafeStringCast(ht["json"]); //signedData
		SWDebug.Log("JSON DATA:"+signedData);
		String signature = ht.ContainsKey("signature") ? SWHelper.SafeStringCast(ht["signature"]) : null;
		// If either is missing, error alert code 9 is shown and no request is sent.
		if(signature == null || string.IsNullOrEmpty(signedData)) //Nov2014-Issue: not always the case that data has a signature
		{
			SWDebug.Log("SIG:"+signature);
			WindowManager.current.HideProgressIndicator();
			WindowManager.current.ShowAlertWindow(AlertWindowType.errorCode, null, null, null, 9);
			return;
		}

		GameSparksController gsc = GameSparksController.current;

		//double check via web
		new GameSparks.Api.Requests.GooglePlayBuyGoodsRequest()
		.SetSignature (signature)
		.SetSignedData (signedData)
		.Send((obj) => {
			Hashtable dict = GameSparksController.DictionaryToHashtable(obj.JSONData);
			gsc.HandleCommonResponse(dict);
			if(!WindowManager.current.HandleErrorWindow(dict))
			{
				WindowManager.current.HideProgressIndicator();
				return;
			}						
			SWDebug.Log("Purchase Validation successful! ");
			WindowManager.current.HideProgressIndicator();
			SWUserData.shared.UpdateAccountData(dict);
			ShowThankYouWindow();	
		});
	}

	
	//--
	public void GameSparks_purchaseIosVirtualGood(String receipt)
	{
		// Built as a raw request hashtable whose "@class" selects the iOS buy-goods request. The
		// sandbox flag comes from the project settings.
		Hashtable htData = new Hashtable();
		htData.Add("@class",".IOSBuyGoodsRequest"); 
		htData.Add("sandbox",SWProjectSettings.iosIapIsSandbox); 
		htData.Add("receipt",receipt); 
		
		GameSparksController gsc = GameSparksController.current;
		gsc.StartTimer(htData);
		gsc.SendAsyncRequest(htData, new Action<IDictionary<string, object>>(
			(obj) =>{
				gsc.StopTimer();
				Hashtable dict = GameSparksController.DictionaryToHashtable(obj);
				gsc.HandleCommonResponse(dict);
				// In a production build, a response with error.verificationError equal to 2
				// triggers one retry of the same receipt with sandbox true. That retry's response
				// replaces this one.
				if(!SWProjectSettings.iosIapIsSandbox && dict.ContainsKey("error") && ((Hashtable)dict["error"]).ContainsKey("verificationError") && SWHelper.SafeIntCast(((Hashtable)dict["error"])["verificationError"]) == 2)
				{
					Debug.LogWarning("Verification against production failed... trying sandbox ...");
					
					htData = new Hashtable();
					htData.Add("@class",".IOSBuyGoodsRequest"); 
					htData.Add("sandbox",true); 
					htData.Add("receipt",receipt); 
					gsc.SendAsyncRequest(htData, new Action<IDictionary<string, object>>(
						(obj2) =>{
							Hashtable dict2 = GameSparksController.DictionaryToHashtable(obj2);
							if(!WindowManager.current.HandleErrorWindow(dict2))
							{								
								WindowManager.current.HideProgressIndicator();
								return;
							}																					
							Debug.Log("Purchase Validation against sandbox successful! ");
							WindowManager.current.HideProgressIndicator();
							SWUserData.shared.UpdateAccountData(dict2);
							ShowThankYouWindow();
						}
					));
					return;
				}
				// Reached only when no sandbox retry was started.
				if(!WindowManager.current.HandleErrorWindow(dict))
				{
					return;
				}					
				Debug.Log("Purchase Validation successful! ");
				WindowManager.current.HideProgressIndicator();
				SWUserData.shared.UpdateAccountData(dict);
				ShowThankYouWindow();	
			}));
	}
	
	//--
	private void ShowThankYouWindow()
	{
		WindowThankYou window = WindowManager.current.CreateThankYouWindow();
		window.SetButtonNames( "Ok", null);
		window.SetContent("Thank You!", "Thanks for your purchase!");
		WindowManager.current.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
	}
		
	/// <summary>
	/// Gets the PurchasableItem with the specified id if..
	/// it exists. Returns null otherwise.
	/// </summary>
	/// <returns>The purchasable item.</returns>
	/// <param name="productId">Product identifier.</param>
	public PurchasableItem GetConsumablePurchasableItem(string productId)
	{
		
		// Linear search using exact, case-sensitive Equals. It returns the first match among
		// consumables, or null.
		foreach (PurchasableItem item in Unibiller.AllConsumablePurchasableItems) 
		{
			if (item.Id.Equals(productId))
			{
				return item;
			}
		}
		return null;
	}

	//--
	public void InitPurchase(String productId)
	{
		// Amazon builds stop before showing the indicator when no Amazon user id is available yet.
		if(SWProjectSettings.androidVersion == AndroidVersion.Amazon)
		{
			if(Unibill.Impl.AmazonAppStoreBillingService.amazonUserId == null)
			{
				Debug.LogError("Amazon UserId is null!");
				return;
			}
		}
		WindowManager.current.ShowProgressIndicator();
		_tempProductId = productId;
		Unibiller.initiatePurchase(productId, string.Empty);
		SWTracking.trackEvent("UserBehavior:Purchase:InitiatedPurchase");
		
	}

	/// <summary>
	/// Reads the billing service's static user id; InitPurchase refuses to start while it is null.
	/// </summary>
	public string amazonUserId 
	{
		get
		{
			return Unibill.Impl.AmazonAppStoreBillingService.amazonUserId;
		}
	}
}
