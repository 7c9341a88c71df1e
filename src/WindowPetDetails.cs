/*
 * Shows one pet's details: its name, rarity stars, portrait background and advantage rows, plus a
 * preview sprite for unowned pets or a 3D model loaded from an asset bundle for owned ones. Awake
 * builds the sorted pet list once. Init finds the pet's place in that list and fills the view. The
 * next and previous buttons wrap the index, call PrepareWindowForReinit to remove cloned stars,
 * advantage rows, the loaded model and pending loads, then call Init again with isInternInit set.
 * On first open the model load starts after the pop-in animation; on re-init Init starts it
 * itself.
 */
using UnityEngine;
using System.Collections;

public class WindowPetDetails : Window
{
	public tk2dTextMesh textName;
	public GameObject goNodePet;
	public tk2dSprite spriteStar;
	public tk2dUIToggleControl buttonToggleSelect;
	public tk2dUIItem buttonOk;
	public tk2dSprite spritePet;
	public tk2dSlicedSprite slicedSpritePortraitBackground;
	public AdvantageDisplayController baseAdvantage;
	
	public GameObject goCounter;
	public tk2dTextMesh textCounter;	
	public GameObject goTutFinger;
	/// <summary>
	/// First star's original local position, captured in Awake so PrepareWindowForReinit can undo
	/// the centring shift Init applies.
	/// </summary>
	private Vector3 posStar = Vector3.zero;
	
	// Tutorial Stuff
	[HideInInspector]
	public bool isTutorial = false;
	
	private GameSparksController gsc;
	
	private string shortCode;
	/// <summary>
	/// Bundle download request, kept as a field so closing or re-initialising the window can
	/// dispose an unfinished one.
	/// </summary>
	private WWW www;
	/// <summary>
	/// Pet short codes in display order; curIndex points into it for the next/previous cycle.
	/// </summary>
	private ArrayList sortedPetList;
	private int curIndex;
	
	/// <summary>
	/// Model instantiated from the bundle under goNodePet; PrepareWindowForReinit destroys it.
	/// </summary>
	private GameObject abPet;
	private AssetBundle assetBundle;
	
	public override void Awake(){
		base.Awake();

		gsc = FindObjectOfType(typeof(GameSparksController)) as GameSparksController;
		
		sortedPetList = WindowLiveStock.GetPreparedPetsList(SWVStoreData.shared.GetPetDataList());
		
		posStar = spriteStar.transform.localPosition;
		
		// TUT
		if( windowManager.nextWindowHasTutFinger == true ){
			isTutorial = true;
			windowManager.nextWindowHasTutFinger = false;
		}
		if( isTutorial != true ){
			goTutFinger.SetActive(false);
		}	
	}
	
	private void SetButtonLocalization(){
		tk2dTextMesh buttonText = buttonOk.transform.GetComponentInChildren<tk2dTextMesh>();
		if(buttonText != null){
			buttonText.text = Lang.GetText( SWGM.constants.LocDefault, "Ok", "Ok");
		}
		
		tk2dTextMesh buttonToggleSelectText = buttonToggleSelect.transform.GetComponentInChildren<tk2dTextMesh>();
		if(buttonToggleSelectText != null){
			if(buttonToggleSelect.IsOn == true){
				buttonToggleSelectText.text = Lang.GetText( SWGM.constants.LocDefault, "Deselect", "Deselect");
			}else{
				buttonToggleSelectText.text = Lang.GetText( SWGM.constants.LocDefault, "Select", "Select");
			}
		}		
	}
	
	public override void OnPopInFinished(){
		TutorialManager.HandleTutorial("windowOpenedPetDetails");
		
		// Init disables this renderer only for owned pets, so only owned pets get a bundle model.
		if(spritePet.GetComponent<Renderer>().enabled == false){
			StartCoroutine( InstantiatePetFromAssetBundle(shortCode) );
		}
	}
	
	public override void OnPopOutFinished(){
		TutorialManager.HandleTutorial("windowClosedPetDetails");
		
		base.OnPopOutFinished();
	}
	
	public void Init(string petShortCode, bool isInternInit = false){
		// External opens search for the pet's position; if the code is absent, curIndex ends equal
		// to the list count, and OnButtonNext then wraps to 0.
		if( isInternInit == false ){
			curIndex = 0;
			foreach(string petId in sortedPetList){
				if( petId.Equals(petShortCode) == true ){
					break;
				}
				curIndex ++;
			}
		}
		
		shortCode = petShortCode;
		buttonToggleSelect.gameObject.SetActive(true);
		
		// The toggle starts on when this pet is the current running pet or the current flying pet.
		if( ( SWUserData.shared.GetCurrentRunningPetShortCode() != null && SWUserData.shared.GetCurrentRunningPetShortCode().Equals(shortCode) == true ) || 
			( SWUserData.shared.GetCurrentFlyingPetShortCode() != null && SWUserData.shared.GetCurrentFlyingPetShortCode().Equals(shortCode) == true ) ){
			buttonToggleSelect.IsOn = true;
		}else{
			buttonToggleSelect.IsOn = false;
		}
		
		SetButtonLocalization();
		
		bool isOwned = SWUserData.shared.HasPet(shortCode);
		if( isOwned == false ){
			// Unowned pets show a static preview and get no select toggle and no count.
			spritePet.SetSprite( ResourceHolder.sharedHolder.scdPetPreview, (string)SWVStoreData.shared.GetPetData(shortCode)["prvname"]);
			buttonToggleSelect.gameObject.SetActive(false);
			
			goCounter.SetActive(false);
			
		}else{
			// Owned pets hide the sprite so the bundle model can take its place.
			spritePet.GetComponent<Renderer>().enabled = false;
			
			goCounter.SetActive(true);
			textCounter.text = SWHelper.GetMultiplicatorFormat( SWUserData.shared.GetVirtualItemCount(shortCode) );
		}
		
		Hashtable petHash = SWVStoreData.shared.GetPetData(shortCode);
		string petName = (string)petHash["name"];
		if( petName != null ){
			textName.text = petName;
			textName.Commit();
		}
				
		// The template row is active only while it is cloned, once per advantage key, and is
		// hidden again below, so only the clones show.
		baseAdvantage.gameObject.SetActive(true);
		float baseHeight = 0.7f;
		
		Hashtable advantages = (Hashtable)petHash["advantages"];
		Vector3 offset = baseAdvantage.transform.localPosition;
		if( advantages != null ){
			foreach( string type in advantages.Keys ){
				AdvantageDisplayController newItem = Instantiate(baseAdvantage) as AdvantageDisplayController;
				newItem.transform.parent = baseAdvantage.transform.parent;
				newItem.transform.localScale = Vector3.one;
				newItem.SetContent(type, advantages[type]);
				// Each row gets a base slot of 0.7 and taller content extends it. Example: content
				// height 1.0 gives heightOffset 1.0*1.1-0.7 = 0.4, so the row moves down 0.2 and
				// the next row starts 1.1 lower.
				float height = newItem.GetContentHeight();
				float heightOffset = 0;
				if( height > baseHeight ){
					heightOffset = (height * 1.1f) - baseHeight;
				}
				height = baseHeight;
				
				newItem.transform.localPosition = offset + new Vector3(0,-heightOffset * 0.5f ,0);
				offset += new Vector3(0,-(height + heightOffset),0);
			}
		}
		
		baseAdvantage.gameObject.SetActive(false);
		
		int stars = SWHelper.SafeIntCast( petHash["rarity"] );
		
		slicedSpritePortraitBackground.SetSprite(SWGM.shared.GetPetBackgroundName(stars));
		
		spriteStar.gameObject.SetActive(true);
		// Stars are centred on x = 0. With 3 stars of width 1, the template goes to -1 and the
		// clones go to 0 and 1.
		if( stars > 1 ){
			float starSize = spriteStar.GetBounds().size.x;
			float offset2 = - ( (stars - 1) * starSize *0.5f );
			spriteStar.transform.localPosition = new Vector3(offset2 , spriteStar.transform.localPosition.y, spriteStar.transform.localPosition.z);
			offset2 += starSize;
			
			for (int i = 1; i < stars; i++){
				GameObject star = Instantiate(spriteStar.gameObject) as GameObject;
				star.transform.parent = spriteStar.transform.parent;
				star.transform.localPosition = new Vector3(offset2, spriteStar.transform.localPosition.y, spriteStar.transform.localPosition.z);
				star.transform.localScale = spriteStar.gameObject.transform.localScale;
				offset2 += starSize;
			}			
		}
		
		// Rarity 0 shows no star at all.
		if( stars == 0 ){
			spriteStar.gameObject.SetActive(false);
		}
		
		
		if( isInternInit == true && spritePet.GetComponent<Renderer>().enabled == false ){
			StartCoroutine( InstantiatePetFromAssetBundle(shortCode) );
		}
		
	}
	
	
	IEnumerator InstantiatePetFromAssetBundle(string shortCode){
		// A download starts only when no bundle is held, and any earlier request is disposed
		// first.
		if ( assetBundle == null){
			string pathBundle = SWUserData.shared.GetPetAssetBundlePath(shortCode);
			
			if (pathBundle == null){
				yield break;
			}
			
			if( ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundle) == false){
				Debug.Log("File not found:" + pathBundle);
				yield break;
			}
			
			//WWW
			if( www != null ){
				www.Dispose();
			}
			
			www = new WWW(pathBundle);
			
			yield return www;
		}

		if ( assetBundle != null || (www != null && www.assetBundle != null)){
			assetBundle = www.assetBundle;
			
			AssetBundleRequest request = assetBundle.LoadAssetAsync(SWUserData.shared.GetPetPrefabNameInAssetBundle(shortCode), typeof(GameObject));
			
			yield return request;
			
			if( request != null && request.asset != null ){
				this.abPet = Instantiate(request.asset) as GameObject;
				abPet.transform.parent = goNodePet.transform;
				abPet.transform.localScale = new Vector3(2f,2f,1.5f);
							
				
				PetController pc = abPet.GetComponent<PetController>();
				abPet.transform.localPosition = new Vector3(0f,0f,-1.2f);
				// Only the PetController component is destroyed; the model itself stays as a
				// display.
				DestroyObject(pc);
			}
			
			// Unload(false) frees the bundle but keeps the instantiated model.
			assetBundle.Unload(false);
		    assetBundle = null;
		}
	}
	
	private void OnButtonNext(){
		// Stepping past the last pet wraps to the first.
		if( curIndex + 1 < sortedPetList.Count ){
			curIndex ++;	
		}else{
			curIndex = 0;
		}
		
		PrepareWindowForReinit();
		
		Init( (string)sortedPetList[curIndex], true);
		
	}
	
	private void OnButtonPrevious(){
		// Stepping back from the first pet wraps to the last.
		if( curIndex > 0 ){
			curIndex --;	
		}else{
			curIndex = sortedPetList.Count - 1;
		}
		
		
		PrepareWindowForReinit();
		
		Init( (string)sortedPetList[curIndex], true);
	}
	

	private void ButtonOkPressed(){
		TutorialManager.InterfaceButtonPressed("Window:PetDetails:Close");
				
		if(assetBundle != null){
			// Unload(true) also destroys assets already loaded from the bundle.
			assetBundle.Unload(true);
		    assetBundle = null;
		}
	
		// Only an unfinished download is disposed here.
		if(www != null && www.isDone == false){
			www.Dispose();
			www = null;
		}
	
		popOut();			
	
	}
	

	private void ButtonSelectPressed(){
		TutorialManager.InterfaceButtonPressed("Window:PetDetails:Select");
		
		// TUT: Hide Finger
		if( isTutorial == true){
			goTutFinger.SetActive(false);
		}
						
		// Input stays locked until the backend callback calls Unlock; the offline branch
		// unlocks directly.
		Lock();
		
		// Grounded pets fill the running slot and all others fill the flying slot.
		bool isRunningPet = SWVStoreData.shared.IsPetGrounded(shortCode);
		
		if( gsc != null ){
			StartCoroutine("SetCurrentPet");
		}		
		else{
			// Offline, the pet is set as current whatever the toggle state.
			SWDebug.Log("Set Pet:" + shortCode);
			if(isRunningPet == true){
				SWUserData.shared.SetCurrentRunningPetShortCode(shortCode);
			}else{
				SWUserData.shared.SetCurrentFlyingPetShortCode(shortCode);
			}
			
			SWGM.shared.RaiseEvent_UpdatePetViews();
			Unlock();
		}
	}
	
	private void PrepareWindowForReinit(){
		
		// Coroutines are stopped first so a running load cannot attach a model after teardown.
		StopAllCoroutines();
		
		if(assetBundle != null){
			assetBundle.Unload(true);
		    assetBundle = null;
		}
		
		if( www != null && www.isDone == false ){
			www.Dispose();
			www = null;
		}
		
		if(abPet != null){
			DestroyImmediate(abPet);
			abPet = null;
		}
	
			
		// Re-enabling the sprite lets Init decide again whether to hide it for the next pet.
		spritePet.GetComponent<Renderer>().enabled = true;
		
		// Every sprite under the star's parent except the template is a clone from the last Init.
		// DestroyImmediate removes them before Init rebuilds them in the same call chain.
		tk2dSprite[] spriteStarObjs = spriteStar.transform.parent.GetComponentsInChildren<tk2dSprite>();
		foreach( tk2dSprite s in spriteStarObjs ){
			if( s != spriteStar ){
				DestroyImmediate(s.gameObject);
			}
		}
		
		AdvantageDisplayController[] controllers = baseAdvantage.transform.parent.GetComponentsInChildren<AdvantageDisplayController>();
		foreach( AdvantageDisplayController controller in controllers ){
			if( controller != baseAdvantage){
				DestroyImmediate(controller.gameObject);
			}
		}
		
		spriteStar.transform.localPosition = posStar;
	}
	
	IEnumerator SetCurrentPet(){
		bool isRunningPet = SWVStoreData.shared.IsPetGrounded(shortCode);
		
		string eventName = isRunningPet ? "EVT_SCURRPET" : "EVT_SCURFPET";
		Hashtable data = new Hashtable();
		string sCode = string.Empty;
		// An off toggle sends the text "null" in place of a short code.
		if(buttonToggleSelect.IsOn == false){
			sCode = "null";
		}else{
			sCode = shortCode;
		}
		
		windowManager.ShowProgressIndicator();
		
		data.Add (eventName,sCode);
		gsc.StartEventTimer(eventName);
		
		// The callback applies the running and flying pets returned in scriptData, refreshes views
		// and the toggle label, and unlocks input on both success and error.
		gsc.SendAsyncEventRequest(eventName, data, (obj) =>
		{
			gsc.StopTimer();
			Hashtable response = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(response);		
			windowManager.HideProgressIndicator();
			
			if( response.Contains("error") == true )
			{
				windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
				
			}else{
				
				if(response.ContainsKey("scriptData")){
					Hashtable sd = (Hashtable)response["scriptData"];
					
					string curRpet = SWHelper.SafeStringCast(sd["curRpet"]);
					string curFpet = SWHelper.SafeStringCast(sd["curFpet"]);
					

					SWUserData.shared.SetCurrentRunningPetShortCode(curRpet);
					SWUserData.shared.SetCurrentFlyingPetShortCode(curFpet);
				}
				
				SWGM.shared.RaiseEvent_UpdatePetViews();
				SetButtonLocalization();
			}
			Unlock();
			}
		, false);		
		yield return new WaitForEndOfFrame();	
	}
	
}
