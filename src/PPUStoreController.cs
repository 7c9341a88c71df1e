using UnityEngine;
using System.Collections;
using System;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using PathologicalGames;
using System.Collections.Generic;

public class PPUStoreController : MonoBehaviour {
	public PPUElementController baseElement;
	public BuffElementController baseBuffElement;
	private string curContentKey;
	
	public tk2dTextMesh textShop;
	
	public GameObject Content_1;
	public GameObject Content_2;
	
	public tk2dTextMesh C2_textPetSummonDesc;
	
	public GameObject Content_3;
	
	public tk2dTextMesh textRider1;
	public tk2dTextMesh textRider2;
	public tk2dTextMesh textRider3;
	
	public GameObject Rider3;
	
	[HideInInspector]
	public long currentPPUCostCurrency1 = 0;		
	[HideInInspector]
	public long currentPPUCostCurrency2 = 0;		
	
	private GameSparksController gsc;
	private WindowManager windowManager;
	
	private bool? _content3Enabled;
	bool _content1_initialized = false;
		
	private bool content3Enabled 
	{
		get
		{
			if(_content3Enabled == null)
			{
				_content3Enabled = SWVStoreData.shared.GetPPUStoreList("extra").Count > 0 ? true : false;
			}
			return _content3Enabled.Value;
		}
	}
	
	
	void OnEnable()
	{
		SWGM.On_UpdatePurchasablePowerUpShop += UpdatePPUShop;
		SWGM.On_UpdateBuffs += UpdateBuffs;
		UpdatePPUShop();		
	}
	
	void OnDisable()
	{
		SWGM.On_UpdatePurchasablePowerUpShop -= UpdatePPUShop;
		SWGM.On_UpdateBuffs -= UpdateBuffs;
	}
				
	
	
	void UpdatePPUShop()
	{
		SWDebug.Log("UPDATE PPU SHOP");
		ResetCurrentPPUCosts();
		InitContent();
		SWGM.shared.RaiseEvent_UpdateCurrencies();
		
	}
	
	void UpdateBuffs()
	{
		if(curContentKey == "extra")
		{
			InitContent(curContentKey);
		}
	}

	void ResetCurrentPPUCosts()
	{
		// Revert optimistic presumption
		SWUserData.shared.Coins += currentPPUCostCurrency1;
		SWUserData.shared.Skulls += currentPPUCostCurrency2;
		currentPPUCostCurrency1 = 0;
		currentPPUCostCurrency2 = 0;
		_content1_initialized = false;
	}
	
	void Awake()
	{	
						
	}
	

	// Use this for initialization
	void Start () {
		gsc = FindObjectOfType(typeof(GameSparksController)) as GameSparksController;
		windowManager = FindObjectOfType(typeof(WindowManager)) as WindowManager;
		
		if(textShop != null)
		{
			SWHelper.SetShadowText(textShop, SWHelper.GetLocalizedString("Booster & PowerUps"));
		}
		if(C2_textPetSummonDesc != null)
		{
			C2_textPetSummonDesc.text = SWHelper.GetLocalizedString("summon pet desc");
		}
		
		if(textRider1 != null)
		{
			textRider1.text = SWHelper.GetLocalizedString("Booster");
			SWHelper.AdjustHorizontalTextSize(textRider1, 3.8f);
		}
		if(textRider2 != null)
		{
			textRider2.text = SWHelper.GetLocalizedString("Summon!");
			SWHelper.AdjustHorizontalTextSize(textRider2, 3.8f);
		}
		if(textRider3 != null)
		{
			textRider3.text = SWHelper.GetLocalizedString("Extras");
			SWHelper.AdjustHorizontalTextSize(textRider3, 3.8f);
		}
				
		// hide extras rider if no extras are available
		if(Content_3 != null && !content3Enabled)
			Rider3.SetActive(false);		
	}
	
	public void InitContent()
	{		
		if(curContentKey == null)
		{
			curContentKey = "game";
		}			
		
		if(gameObject.activeInHierarchy)
		{			
			InitContent(curContentKey);
		}
	}
	
	public void InitContent(string keyStore)
	{
		if(keyStore == "game")
		{
			Content_1.gameObject.SetActive(true);
			
			if(Content_2 != null)
			{
				Content_2.gameObject.SetActive(false);				
			}
			
			if(Content_3 != null)
			{
				Content_3.gameObject.SetActive(false);
			}
							
			
			if(!_content1_initialized)
			{											
				baseElement.gameObject.SetActive(true);		
				ClearContent();			
				ArrayList arrayPPUs = SWVStoreData.shared.GetPPUStoreList(keyStore);
				
				int counter = 1;
				Vector3 pos = baseElement.transform.localPosition;				
				float deltaWidth = 2.55f;
				
				foreach(string shortCode in arrayPPUs)
				{
					Hashtable htPPUData = SWVStoreData.shared.GetPPUData(shortCode);
					
					if(htPPUData != null)
					{
						
						PPUElementController ppuec = Instantiate(baseElement) as PPUElementController;
						
						ppuec.gameObject.transform.parent = baseElement.gameObject.transform.parent;
						ppuec.transform.localScale = baseElement.transform.localScale;
						ppuec.transform.localPosition = pos;
						ppuec.SetData(shortCode, htPPUData, this);
						
						pos += new Vector3(0,-deltaWidth,0);
						counter++;
						
						
					}
				}							
				baseElement.gameObject.SetActive(false);
				_content1_initialized = true;
			}
		}
		else if(keyStore == "extra")
		{
			Content_1.gameObject.SetActive(false);
			
			if(Content_2 != null)
			{
				Content_2.gameObject.SetActive(false);
			}
			
			if(Content_3 != null)
			{
				Content_3.gameObject.SetActive(true);
			}
			
			
			baseBuffElement.gameObject.SetActive(true);		
			ClearBuffContent();			
			ArrayList arrayPPUs = SWVStoreData.shared.GetPPUStoreList(keyStore);
			
			int counter = 1;
			Vector3 pos = baseBuffElement.transform.localPosition;				
			float deltaWidth = 2.55f;
			
			foreach(string shortCode in arrayPPUs)
			{
				Hashtable htBuffData = SWVStoreData.shared.GetBuffData(shortCode);
				
				if(htBuffData != null)
				{
					
					BuffElementController ppuec = Instantiate(baseBuffElement) as BuffElementController;
					
					ppuec.gameObject.transform.parent = baseBuffElement.gameObject.transform.parent;
					ppuec.transform.localScale = baseBuffElement.transform.localScale;
					ppuec.transform.localPosition = pos;
					ppuec.SetData(shortCode, htBuffData, this);
					
					pos += new Vector3(0,-deltaWidth,0);
					counter++;
					
					
				}
			}							
			baseBuffElement.gameObject.SetActive(false);
			TutorialManager.HandleTutorial("StoreShowExtras");
		}
		else
		{
			Content_1.gameObject.SetActive(false);
			
			if(Content_2 != null)
			{
				Content_2.gameObject.SetActive(true);
			}
			if(Content_3 != null)
			{
				Content_3.gameObject.SetActive(false);
			}
		}
		
		curContentKey = keyStore;
	}
	
	
	void ClearContent()
	{		
						
		PPUElementController[] arrayPPU = baseElement.transform.parent.GetComponentsInChildren<PPUElementController>();	
			
		foreach(PPUElementController ppuec in arrayPPU)
		{
			// do not destroy the base element!
			if(ppuec != baseElement)
			{
				DestroyImmediate(ppuec.gameObject);
			}
		}						
	}
	
	void ClearBuffContent()
	{		
						
		BuffElementController[] arrayBuff = baseBuffElement.transform.parent.GetComponentsInChildren<BuffElementController>();	
			
		foreach(BuffElementController ppuec in arrayBuff)
		{
			// do not destroy the base element!
			if(ppuec != baseBuffElement)
			{
				DestroyImmediate(ppuec.gameObject);
			}
		}						
	}
			
	public PPUElementController GetPPUElementController(string shortCode)
	{
		PPUElementController[] arrayPPU = baseElement.transform.parent.GetComponentsInChildren<PPUElementController>();	
			
		foreach(PPUElementController ppu in arrayPPU)
		{
			if(ppu != baseElement && ppu.shortCode.Equals(shortCode))
			{
				return ppu;
			}
		}						
		
		return null;
	}
		
	
	public void SetSelectedElement(PPUElementController ppuec)
	{
	}
	
	
	void ButtonRider1Touched()
	{
		InitContent("game");
	}
	void ButtonRider2Touched()
	{
		InitContent("pets");
	}
	void ButtonRider3Touched()
	{
		InitContent("extra");
	}
	
	public void ButtonPurchaseBuff(string shortCode)
	{
		// EXTRA BUFFS ARE BOUGHT WITH COINS ONLY!
		
		bool enoughtFunds = WindowManager.CheckIfFundsAreSufficientForPurchaseOfVirtualGood (shortCode, true);
		if (!enoughtFunds)
		{
			return;
		}
		
			// microsoft api not supported on windows	
			#if !UNITY_WP8		
		
			windowManager.ShowProgressIndicator();
		
			// 1. consume virtualgoods (send request)
			// 2. get new account details
			// 3. print account details on ui
			gsc.StartTimer(".BuyVirtualGoodsRequest");
			gsc.PurchaseItemWithCurrencyAsync(shortCode, 1, (IDictionary<string,object> obj) => {
				gsc.StopTimer();
				Hashtable resptable =  GameSparksController.DictionaryToHashtable(obj);
				gsc.HandleCommonResponse(resptable);
				if(!windowManager.HandleErrorWindow(resptable))
				{					
				}
				else
				{
					windowManager.HideProgressIndicator();
					SWUserData.shared.UpdateAccountData(resptable);
					WindowManager.current.HandleSWMessagesWindow(resptable);
				}
				
				
			});
#endif

	}
	
	
	private void PurchaseItem(string shortCode, int currencyType)
	{
		windowManager.ShowProgressIndicator();
		
		// 1. consume virtualgoods (send request)
		// 2. get new account details
		// 3. print account details on ui
		gsc.StartTimer(".BuyVirtualGoodsRequest");
		gsc.PurchaseItemWithCurrencyAsync(shortCode, 1, currencyType, (IDictionary<string,object> obj) => {
			gsc.StopTimer();
			Hashtable resptable =  GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(resptable);
			if(!windowManager.HandleErrorWindow(resptable))
			{					
			}
			else
			{
				// start second itération
				gsc.StartTimer(".AccountDetailsRequest");
				new AccountDetailsRequest ().Send ((obj2) => {
					gsc.StopTimer();
					Hashtable resptable2 =  GameSparksController.DictionaryToHashtable(obj2.JSONData);
					gsc.HandleCommonResponse(resptable2);
					windowManager.HideProgressIndicator();
					if(resptable2.Contains("error"))
					{
						windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
					}
					else
					{
						SWUserData.shared.SetAccountDetails(resptable2);
						
						// HIER NOCHMAL UPDATEN
						SWGM.shared.RaiseEvent_UpdateCurrencies();
					}
					
				});
			}
			
			
		});		
	}
	
	
	void OnDestroy()
	{
	}

}
