/*
 * Obsolete list of all pets. It fills its PetPatternViewController from the store's pet data and
 * refreshes the visible pets whenever SWGM raises the pet-view update event. WindowPurchase keeps
 * its currency labels current.
 */
using UnityEngine;

[System.Obsolete("This class is obsolete!")]
public class WindowPets : WindowPurchase
{

	public tk2dTextMesh textFusion;
	
	public tk2dUIItem buttonSummonNormal;
	
	public override void OnEnable(){
		base.OnEnable();
		// These handlers are attached only while enabled and are removed in OnDisable.
		SWGM.On_UpdatePetViews += OnPetViewUpdate;
		SWGM.On_UpdateCurrencies += UpdateCurrencies;
	}
	
	public override void OnDisable(){
		base.OnDisable();
		SWGM.On_UpdatePetViews -= OnPetViewUpdate;
		SWGM.On_UpdateCurrencies -= UpdateCurrencies;

	}
	
	public override void Start(){
		base.Start();
		
		SWHelper.SetShadowText(textHeadline, SWHelper.GetLocalizedString("Pets"));
		
		// This runs after base.Start, so the close button reads Ok instead of Close.
		buttonClose.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Ok");
	}
	
	public void Init(){
		PetPatternViewController petView = transform.GetComponentInChildren<PetPatternViewController>();
		petView.SetContent( SWVStoreData.shared.GetPetDataList() );
		
		// The label's current text is both the lookup key and the fallback.
		textFusion.text = Lang.GetText( SWGM.constants.LocDefault, textFusion.text, textFusion.text);
	}
	
	private void OnPetViewUpdate(){
		PetPatternViewController petView = gameObject.transform.GetComponentInChildren<PetPatternViewController>();
		if(petView != null){
			petView.UpdateAllVisiblePets();
		}
	}

	public void forcePetViewUpdate(){	
		OnPetViewUpdate();
	}
}
