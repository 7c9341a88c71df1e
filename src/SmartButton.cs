/*
 * Builds a button from a hashtable of settings: localized text with optional placeholders, an
 * image key with an offset, a text anchor, an action with data, a tracking event, a frame colour
 * and text layout. If InitContent set an image key before Start runs, Start hides the text and
 * loads the image. It uses the cached file when one exists; otherwise it asks GameSparks for a
 * download URL. LoadImage then builds a sprite under the placeholder and shows the text again.
 * ButtonPressed runs the stored action and sends the tracking event when one was given.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Obsolete("this class is obsolete!")]
public class SmartButton : MonoBehaviour {

	public tk2dTextMesh textDescription;
	public GameObject goImagePlaceholder;
	public tk2dSlicedSprite spriteFrame;
	public Vector2 extentsDescription = Vector2.zero;
	
	private GameAction OnActivatedGameAction;
	private Hashtable OnActivatedGameActionData;
	private string onActivatedTrackEvent;
	private WWW www;
	private tk2dSprite spriteImage;
	private string scImage;
	private Vector3 offsetImg = Vector3.zero;

	// Use this for initialization
	void Start () {
		
		if(scImage != null){
			GameSpark_getDownloadableImage(scImage);
			if(textDescription != null){
				textDescription.gameObject.SetActive(false);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void InitContent(Hashtable htData){
		
		if(htData == null){
			Debug.LogError("smart button data is null!");
			return;
		}
		
		if(htData.ContainsKey("text")){

			
			// The placeholder table is optional; null is passed when it is absent.
			Hashtable hashPlaceholder = htData.ContainsKey("textPlaceholder") ? (Hashtable)htData["textPlaceholder"] : null;
			
			textDescription.text = SWHelper.GetLocalizedPlaceholderExchangedString(SWHelper.SafeStringCast(htData["text"]),hashPlaceholder);
		}
		
		if(htData.ContainsKey("scImage")){
			
			scImage = SWHelper.SafeStringCast(htData["scImage"]); 
			
			// A missing offsetImage key yields null, which leaves the offset at zero.
			Hashtable offsetImage = (Hashtable)htData["offsetImage"];
			
			float x = 0f;
			float y = 0f;
			if(offsetImage != null){
				if(offsetImage.ContainsKey("x")) { 
					// Read through the int cast helper and then stored as floats.
					x = SWHelper.SafeIntCast(offsetImage["x"]);
				}
				
				if(offsetImage.ContainsKey("y")) { 
					y = SWHelper.SafeIntCast(offsetImage["y"]);
				}
			}
			
			offsetImg = new Vector3(x,y,0);
		}
		
		if(htData.ContainsKey("anchorText")){
			SWHelper.SetTextByAnchor(textDescription,SWHelper.SafeStringCast(htData["anchorText"]),extentsDescription);
		}
		else{
			// upperCenter is the anchor used when the data gives none.
			SWHelper.SetTextByAnchor(textDescription,"upperCenter", extentsDescription);
		}			
		
		if(htData.ContainsKey("action")){
			OnActivatedGameAction = WindowManager.GetGameAction(SWHelper.SafeStringCast(htData["action"]));
		}
		
		if(htData.ContainsKey("actionData")){
			OnActivatedGameActionData = (Hashtable)htData["actionData"];
		}
		
		if(htData.ContainsKey("trackEvent")){
			onActivatedTrackEvent = SWHelper.SafeStringCast(htData["trackEvent"]);
		}
		
		if(htData.ContainsKey("buttonType")){
			string buttonType = SWHelper.SafeStringCast(htData["buttonType"]);
			
			SetButtonColor(buttonType);
		}
		
		if(textDescription != null){
			
			
			// An axis missing from textScale keeps the text's current scale on that axis.
			if(htData.ContainsKey("textScale")){
				
				float x = textDescription.scale.x;
				float y = textDescription.scale.y;
				
				
				Hashtable scale = (Hashtable)htData["textScale"];
				
				if(scale.ContainsKey("x")) { 
					x = SWHelper.SafeFloatCast(scale["x"]);
				}
				
				if(scale.ContainsKey("y")) { 
					y = SWHelper.SafeFloatCast(scale["y"]);
				}
				
				textDescription.scale = new Vector3(x,y,textDescription.scale.z);			
			}
			
			if(htData.ContainsKey("textOffset")){
				
				float x = 0f;
				float y = 0f;
				
				
				Hashtable offset = (Hashtable)htData["textOffset"];
				
				if(offset.ContainsKey("x")) { 
					x = SWHelper.SafeFloatCast(offset["x"]);
				}
				
				if(offset.ContainsKey("y")) { 
					y = SWHelper.SafeFloatCast(offset["y"]);
				}
				
				// Added to the current position, so every call with textOffset moves the text
				// further.
				textDescription.transform.localPosition += new Vector3(x,y,0);
			}
			
			if(htData.ContainsKey("wordWrap")){
				
				int z = SWHelper.SafeIntCast(htData["wordWrap"]);				
				
				textDescription.wordWrapWidth = z;			
			}
			
			if(htData.ContainsKey("lineSpacing")){
				
				float linespacing = SWHelper.SafeFloatCast(htData["lineSpacing"]);				
				
				textDescription.LineSpacing = linespacing;			
			}
		}
		
	}
	
	
	
	private void GameSpark_getDownloadableImage(string scImage){
		
		string path = ResourcesDownloadManager.GetCachePath(scImage);
		
		// A null cache path means the image is not cached yet, so a download URL is requested
		// instead.
		if(path != null){
			// false skips writing back to the cache, because the image came from there.
			StartCoroutine(LoadImage(path, false));
		}
		else{
		
			GameSparksController.current.SendAsyncGetDownloadableResponse(scImage, delegate(IDictionary<string, object> response){
				
				// Without a url in the response nothing loads, and the text hidden in Start stays
				// hidden.
				if(response.ContainsKey("url")){
					StartCoroutine(LoadImage(SWHelper.SafeStringCast(response["url"]),true));
				}
			});
		}
	}
	
	IEnumerator LoadImage(string url, bool store = true)
	{

		www = new WWW(url);
        yield return www;
		
		if(store){
			ResourcesDownloadManager.StoreImageInCache(www,scImage);
        }
		
		Vector3 worldScale = SWHelper.GetWorldScale(goImagePlaceholder);
		
		Texture2D tex = www.texture;
		// The sprite covers the whole texture, with its anchor at the centre.
		GameObject go = tk2dSprite.CreateFromTexture<tk2dSprite>(tex,tk2dSpriteCollectionSize.Explicit(10f,640f), new Rect(0f,0f,tex.width,tex.height), new Vector2(0.5f,0.5f));
		go.transform.parent = goImagePlaceholder.transform;
		go.layer = LayerMask.NameToLayer("HUD");
		go.transform.localScale = Vector3.one;
		spriteImage = go.GetComponent<tk2dSprite>();
		spriteImage.scale = new Vector3(0.5f,0.5f,1);
		
		// Moves left by half the width and up by half the height, dividing by the placeholder's
		// world scale to get local units. For example, extents of (50, 20) under a scale of 2 give
		// (-25, 10) before offsetImg is added.
		go.transform.localPosition = new Vector3( - go.GetComponent<Renderer>().bounds.extents.x/worldScale.x, go.GetComponent<Renderer>().bounds.extents.y/worldScale.y,0) + offsetImg;
		
		www.Dispose();
		// Cleared so OnDestroy does not dispose the request a second time.
		www = null;
		textDescription.gameObject.SetActive(true);
	}
	
	
	/// <summary>
	/// An unknown type leaves the frame sprite unchanged.
	/// </summary>
	private void SetButtonColor(string type){
		if(spriteFrame != null){
			if(type == "red"){
				spriteFrame.SetSprite("RoterButtonGradiant");
			}
			else if(type == "green"){
				spriteFrame.SetSprite("GruenerButtonGradiant");
			}
			else if(type == "blue"){
				spriteFrame.SetSprite("BlauerButtonGradiant");
			}
			else if(type == "yellow"){
				spriteFrame.SetSprite("GelberButtonGradiant");
			}
			else if(type == "facebookLogin"){
				spriteFrame.SetSprite("FacebookBlauerButton");
			}
		}
	}
	
	private void ButtonPressed(){
		
		WindowManager.ProcessGameAction(OnActivatedGameAction, OnActivatedGameActionData);
		
		if(onActivatedTrackEvent != null){
			SWTracking.trackEvent(onActivatedTrackEvent);
		}
		
	}
	
	void OnDestroy(){
		
		// Disposes a download that is still in progress when the button is destroyed.
		if(www != null){
			www.Dispose();
			www = null;
		}
		
	}
}
