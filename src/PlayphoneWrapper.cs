/*
 * Connects the game to the PlayPhone plugin on Android builds set to Playphone, and destroys its
 * own object in any other build. Start subscribes to plugin and billing events and calls Init. The
 * init callback shows the PlayPhone button and sets psgnInitialized, and the products callback
 * stores the decoded product table in inAppProducts. Static helpers read that table through the
 * cached _wrapper, so prices are only available after products have arrived. A purchase shows a
 * progress indicator, and the billing callbacks either hide it or map the billing id to a shop
 * short code and buy that pack through GameSparks.
 */
using UnityEngine;

using PlayPhone;

using System;
using System.Collections;
using System.Collections.Generic;

public class PlayphoneWrapper : MonoBehaviour
{
	private static PlayphoneWrapper _wrapper = null;
	
	/// <summary>
	/// The getter finds the first instance in the scene and caches it. The setter clears the cache
	/// whatever value is assigned, so the next read searches again.
	/// </summary>
	public static PlayphoneWrapper current
	{ 
		get{
			if (_wrapper == null) {
				_wrapper = (PlayphoneWrapper) FindObjectOfType(typeof(PlayphoneWrapper));
			}
			return _wrapper; 
		}
		set { 
			_wrapper = null;
		}
	}
	
	private bool initialized;
	private bool psgnInitialized;
	public Hashtable inAppProducts;
	
	void Awake(){
		SWDebug.Log("[PLAYPHONEWRAPPER] AWAKE!");
		// Clearing _wrapper makes every static helper that checks it treat PlayPhone as absent.
		if(SWProjectSettings.androidVersion != AndroidVersion.Playphone){
			Destroy(this.gameObject);
			_wrapper = null;
		}
	}
	
	// Use this for initialization
	void Start () {
		
		if(!initialized){
			SWDebug.Log("INIT PLAYPHONE PLUGIN!");
			// Handlers are attached before Plugin.Init is called, so they are already in place
			// when the plugin reports back.
			PlayPhone.Plugin.OnInit += () => { 
				
				SWDebug.Log ("ONINIT!");
				
				PlayPhone.Plugin.IncrementTracking ();
				PlayPhone.Plugin.GetInAppProductsData ();
				
				// The second if has no braces around it and is the whole body of the first, so the
				// button only appears when the tutorial is not visible.
				if(!TutorialManager.isVisible)
					if(SWGM.shared.ssc.goPlayphoneButton != null){
					SWGM.shared.ssc.goPlayphoneButton.SetActive(true);
				}
				
				// ShowPlayphoneButton(true) does nothing until this flag is set.
				psgnInitialized = true;
				
				
			};
			
			PlayPhone.Plugin.OnInitError += (string error) => {
				SWDebug.Log ("On Error:" + error);
				PlayPhone.Plugin.IncrementTracking ();
			};
			
			PlayPhone.Plugin.OnInAppProducts += (string products) => {
				
				SWDebug.Log ("Products:" + products);
				
				// The JSON is decoded into a Hashtable that GetPriceForInAppProduct indexes by
				// billing id.
				inAppProducts = (Hashtable)SWMiniJSON.jsonDecode(products);
			
			};
			
			PlayPhone.Plugin.OnInAppProductsError += (string error) => {
				
				SWDebug.Log ("On Inapp Error:"  + error);
			
			};
			
			PlayPhone.Plugin.OnLaunchScreen += (string data) =>
			{
				SWDebug.Log ("OnLaunchScreen:" + data);
			};
			
			PlayPhone.Billing.OnSuccess += PurchaseWasSuccessful;			
			PlayPhone.Billing.OnError += PurchaseWasNotSuccessful;
			PlayPhone.Billing.OnCancel += PurchaseWasCanceled;
			
			PlayPhone.Billing.OnRestore += (Billing.PurchaseDetails purchaseDetails) => {
				
				SWDebug.Log ("OnRestore:" + purchaseDetails.Name);
				
			};
			
			PlayPhone.Plugin.Init ();
			
			initialized = true;
		}
		else if(!TutorialManager.isVisible)
			if(SWGM.shared.ssc.goPlayphoneButton != null){
			SWGM.shared.ssc.goPlayphoneButton.SetActive(true);
		}
		
		if(current == null){
			Debug.LogError("The wrapper is null!!!!!");
		}
		
	}
	
	
	
	void Update () {
	
	}
	
	void OnApplicationQuit()
	{
		PlayPhone.Plugin.DecrementTracking ();
	}
	
	
	public static void OpenPlayphoneDashboard(){
		
		PlayPhone.Plugin.DoAction ("PSGN_DASHBOARD");
		
	}

	public static void ShowPlayphoneButton(bool show){
		
		if(SWProjectSettings.androidVersion != AndroidVersion.Playphone) return;
		
		// && binds tighter than ||, so hiding is always allowed, while showing needs a live
		// wrapper whose init callback has already fired.
		if(show && _wrapper != null && _wrapper.psgnInitialized || !show){
			if(SWGM.shared.ssc.goPlayphoneButton != null){
				SWGM.shared.ssc.goPlayphoneButton.SetActive(show); 
			}
			else{
				Debug.LogError("PlayphoneButton not found!");
			}
		}
	}
	
	public static void SubmitPlayphoneHighscore(long highscore){
		PlayPhone.MyPlay.SubmitScore ("1082", (int)highscore);
	}
	
	public static void PurchaseProduct(string billingId){
		
		if(billingId != null){
		
			// The indicator shown here is hidden again by the error or cancel callback, or after
			// the GameSparks reply in GameSparks_PurchasePack.
			WindowManager.current.ShowProgressIndicator();
			Billing.Purchase (billingId);
		
		}
		else{
			Debug.LogError("Billing Id is null!");
		}
		
	}
	
	/// <summary>
	/// Resolves a store product id to its ppBillingId, then looks that id up in inAppProducts and
	/// reads "price". It returns "???" when the store entry, the wrapper, the product table or the
	/// price entry is missing.
	/// </summary>
	public static string GetPriceForInAppProduct(string productId){
		
		Hashtable ht = SWVStoreData.shared.GetInAppData(productId);
		if(ht != null && _wrapper != null && _wrapper.inAppProducts != null){
			
			string billingId = SWHelper.SafeStringCast(ht["ppBillingId"]);
			if(billingId != null){
				
				Hashtable htPurchase = (Hashtable) _wrapper.inAppProducts[billingId];
				if(htPurchase != null){
				
					string price = SWHelper.SafeStringCast(htPurchase["price"]);
				
					return price;
				}
				
				
			}
			else{
				Debug.LogError("GetPriceForInAppProduct: billing Id for " + productId + " is null!");
			}
		}
		
		return "???";
	}
	
	public static string GetBillingIdForInAppProduct(string productId){
		
		Hashtable ht = SWVStoreData.shared.GetInAppData(productId);
		// This requires inAppProducts to be loaded, even though the billing id is read only from
		// store data.
		if(ht != null && _wrapper != null && _wrapper.inAppProducts != null){
			
			string billingId = SWHelper.SafeStringCast(ht["ppBillingId"]);
			if(billingId != null){
				return billingId;
			}
			else{
				Debug.LogError("GetBillingIdForInAppProduct: billing Id for " + productId + " is null!");
			}
		}
				
		return null;
	}
	
	
	private void PurchaseWasSuccessful(Billing.PurchaseDetails purchaseDetails)
	{
		SWDebug.Log ("Item purchased:" + purchaseDetails.Id); 
		
		// The billing id reported by PlayPhone is mapped back to the shop's short code, and that
		// code is what GameSparks is asked to buy.
		string shortCode = GetShortCodeForBillingId(purchaseDetails.Id);
		if(shortCode != null){
			GameSparks_PurchasePack(shortCode);
		}
		else{
			Debug.LogError("ShortCode for Billing Id is null!");
		}
		
	}
	
	private void GameSparks_PurchasePack(string shortCode){
		GameSparksController gsc = GameSparksController.current;
		gsc.PurchaseItemWithCurrencyAsync(shortCode, 1, 6, (IDictionary<string, object> obj)=> {
			
			Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(ht);
			// The indicator is hidden on both branches. Account data is updated and the thank-you
			// window shown only when HandleErrorWindow returns true.
			if(!WindowManager.current.HandleErrorWindow(ht, gameObject, "GameSparks_PurchasePack", shortCode)){
				
				WindowManager.current.HideProgressIndicator();
				
			}
			else{
				WindowManager.current.HideProgressIndicator();
				
				SWUserData.shared.UpdateAccountData(ht);
				
				ShowThankYouWindow();
			}
												
		});
	}
	
	private void PurchaseWasNotSuccessful(string error)
	{
		WindowManager.current.HideProgressIndicator();
	}
	
	private void PurchaseWasCanceled()
	{
		WindowManager.current.HideProgressIndicator();
	}
	
	private void ShowThankYouWindow(){
		
		WindowThankYou window = WindowManager.current.CreateThankYouWindow();
		window.SetButtonNames("Ok", null);
		window.SetContent("Thank You!", "Thanks for your purchase!");
		
		WindowManager.current.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
		
	}
	
	
	/// <summary>
	/// Searches the skulls shop list first, then the special pack list, and returns shortCode from
	/// the first entry whose ppBillingId equals billingId. Entries without ppBillingId are skipped,
	/// and it returns null when neither list matches.
	/// </summary>
	private string GetShortCodeForBillingId(string billingId){
	
		ArrayList ar = SWVStoreData.shared.GetSkullsShopList();
		foreach(Hashtable htvpack in ar){
			if(htvpack.ContainsKey("ppBillingId") && billingId.Equals(SWHelper.SafeStringCast(htvpack["ppBillingId"]))){
				return SWHelper.SafeStringCast(htvpack["shortCode"]);
			}
		}
		
		ArrayList ar2 = SWVStoreData.shared.GetSpecialPackShopList();
		foreach(Hashtable htvpack in ar2){
			
			if(htvpack.ContainsKey("ppBillingId") && billingId.Equals(SWHelper.SafeStringCast(htvpack["ppBillingId"]))){
				return SWHelper.SafeStringCast(htvpack["shortCode"]);
			}
		}
		
		return null;
	}
	
}
