/*
 * Base for purchase windows. While enabled it keeps the coin and skull labels in step with SWGM's
 * currency event, and it labels the optional close button. It opens the shop as a child window,
 * either on its default page or on the gold or skull page.
 */
using UnityEngine;

public class WindowPurchase : Window
{
	public tk2dTextMesh textHeadline;
	public tk2dTextMesh textCoins;
	public tk2dTextMesh textSkulls;
	public tk2dUIItem buttonClose;
	
	/// <summary>
	/// Overrides must call base to keep the currency subscription.
	/// </summary>
	public virtual void OnEnable(){
		SWGM.On_UpdateCurrencies += UpdateCurrencies;
	}

	public virtual void OnDisable(){
		SWGM.On_UpdateCurrencies -= UpdateCurrencies;
	}	
	
	public override void Start(){
		base.Start();
		
		UpdateCurrencies();
		
		if( buttonClose != null ){
			buttonClose.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Close");
		}
	}
	
	public virtual void UpdateCurrencies(){
		textCoins.text = SWHelper.GetCurrencyFormat( SWUserData.shared.Coins, false);
		textSkulls.text = SWHelper.GetCurrencyFormat( SWUserData.shared.Skulls, false);
	}
	
	/// <summary>
	/// OK acts like cancel unless a subclass overrides it.
	/// </summary>
	public virtual void ButtonOkPressed(){
		ButtonCancelPressed();
	}
	
	public void ButtonOpenShop(){
		WindowShop window = windowManager.CreateShopWindow();
		window.Init();
		windowManager.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
	}	
	
	public void ButtonOpenGoldShop(){
		WindowShop window = windowManager.CreateShopWindow();
		window.Init( GameAction.openShopGold, false );
		windowManager.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
	}	
	
	public void ButtonOpenSkullShop(){
		WindowShop window = windowManager.CreateShopWindow();
		window.Init( GameAction.openShopSkulls, false );
		windowManager.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
	}		
}
