/*
 * Confirm/cancel dialog whose texts, buttons and description layout are set through setters before
 * Start, which keeps those settings in place of its defaults. ButtonConfirmPressed records the
 * choice in isConfirm. ProcessActions then sends the registered SendMessage callback, runs the
 * GameAction and tracks the event for that choice, either in popOut or after the close animation,
 * depending on processActionOnPopOut. When a downloadable image is set, Start hides the content
 * and buttons. The image is fetched from cache or by URL after pop-in, and then the content and
 * buttons are shown again. A static flag records whether an alert-type window is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This transient window is used when user has to confirm/cancel action
public class WindowConfirm : Window
{
	/// <summary>
	/// Static, so it is shared by every instance; SetIsAlertWindow sets it, and popOut of that
	/// alert window clears it.
	/// </summary>
	public static bool alertWindowIsShown = false;

	// components
	public tk2dTextMesh textHeadline;
	public tk2dTextMesh textDescription;
	public tk2dUIItem buttonCancel;
	public tk2dUIItem buttonConfirm;
	
	/// <summary>
	/// Set by SetButtonNames so that Start keeps the custom labels instead of writing "Cancel" and
	/// "Ok".
	/// </summary>
	private bool buttonTextSet = false;
	/// <summary>
	/// Set by SetDescriptionAnchor so that Start skips its default "upperCenter" anchoring.
	/// </summary>
	private bool anchorSet = false;
	
	
	// callback
	private bool isConfirm = false;
	
	// downloadable image
	private string scImage = null; // shortcode
	/// <summary>
	/// Local position given to the loaded image sprite; SetDownloadableImage forces its z to 0.
	/// </summary>
	private Vector3 offsetImage = Vector3.zero; // offset
	public GameObject goImagePlaceholder = null;
	private tk2dSprite spriteImage = null;
	/// <summary>
	/// Kept in a field so that OnDestroy can dispose a download that is still running.
	/// </summary>
	private WWW wwwConfirm = null;
	private Texture2D textureImage = null;
	
	// description position in extents
	public Vector2 descExtents;
	
	private bool isAlertWindow;
	
	// custom callback handling
	
	// Confirm
	private GameObject confirmSender;
	private string confirmMethodName;
	/// <summary>
	/// Public but hidden from the Inspector.
	/// </summary>
	[HideInInspector]
	public object confirmMethodParam;
	
	// Cancel
	private GameObject cancelSender;
	private string cancelMethodName;
	private object cancelMethodParam;

	public void SetIsAlertWindow() {
		this.isAlertWindow = true;
		alertWindowIsShown = true;
	}

	/// <summary>
	/// Fits the headline to a width of 6.6 only when it has a parent transform.
	/// </summary>
	private void AdjustHeadline()
	{
		if (textHeadline.transform.parent != null) {
			SWHelper.AdjustHorizontalTextSize(textHeadline, 6.6f, false, true);
		}
	}

	// init
	public override void Start()
	{
		base.Start();

		// button names
		if (!buttonTextSet) {
			if (buttonCancel != null) {
				buttonCancel.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Cancel");
				SWHelper.AdjustHorizontalTextSize(buttonCancel.GetComponentInChildren<tk2dTextMesh>(), 3.4f, false);
			}
			
			if (buttonConfirm != null) {
				buttonConfirm.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Ok");
				SWHelper.AdjustHorizontalTextSize(buttonConfirm.GetComponentInChildren<tk2dTextMesh>(), 3.4f, false);
			}
		}
		
		if (!anchorSet) {
			// GetType compares the exact type, so only WindowInputText itself is excluded, not
			// subclasses of it.
			if (textDescription != null && GetType() != typeof(WindowInputText)) {
				SWHelper.SetTextByAnchor (textDescription, "upperCenter", descExtents);
			}
		}
		
		// Runs after anchoring, so an offset from SetDescriptionOffset overrides x and y while
		// keeping z.
		if (textDescription != null && _descOffset != null) {
			textDescription.transform.localPosition = new Vector3(_descOffset.Value.x, _descOffset.Value.y,
				textDescription.transform.localPosition.z);
		}
		
		// hide desc & buttons if there is a downloadable image
		if (scImage != null && textDescription != null) {
			// With a ContentParent the whole content is hidden; otherwise only the description is.
			if (ContentParent != null) {
				ContentParent.gameObject.SetActive(false);
			} else {
				textDescription.gameObject.SetActive(false);
			}

			if (buttonCancel != null) {
				buttonCancel.gameObject.SetActive(false);
			}
			if (buttonConfirm != null) {
				buttonConfirm.gameObject.SetActive(false);
			}
			if (buttonCloseX != null) {
				buttonCloseX.gameObject.SetActive(false);
			}
		}
	}
	
	public override void popOut()
	{
		base.popOut();
		
		// When this is set, the actions run as soon as the close begins; OnPopOutFinished handles
		// the other case.
		if (processActionOnPopOut) {
			ProcessActions();
		}

		// Only the window that set the static flag clears it.
		if (isAlertWindow) {
			if (alertWindowIsShown) {
				alertWindowIsShown = false;
			}
		}
	}
	
	public override void OnPopOutFinished()
	{
		// Runs the actions once the close animation has finished, and only when popOut did not
		// already run them.
		if (!processActionOnPopOut) {
			ProcessActions();
		}
	}
	
	public override void OnPopInFinished()
	{
		base.OnPopInFinished();
		
		if (scImage != null) {
			// get image
			GameSpark_getDownloadableImage();
		}
	}
	
    private void ProcessActions()
	{
		if (isConfirm) {
			if (confirmSender != null) {
				// A non-null param selects the overload that passes it; RequireReceiver makes
				// Unity log an error when no method with that name is found on the sender.
				if (confirmMethodParam != null) {
					confirmSender.SendMessage(confirmMethodName, confirmMethodParam, SendMessageOptions.RequireReceiver);
				} else if (confirmMethodName != null) {
					confirmSender.SendMessage(confirmMethodName, SendMessageOptions.RequireReceiver);
				} 
			}
			
			if (OnConfirmGameAction != GameAction.none) {
				WindowManager.ProcessGameAction(OnConfirmGameAction, OnConfirmGameActionData);
			}
			
			if (onConfirmTrackEvent != null) {
				SWTracking.trackEvent(onConfirmTrackEvent);
			}
		} else {
			if (cancelSender != null) {
				if (cancelMethodParam != null) {
					cancelSender.SendMessage(cancelMethodName, cancelMethodParam, SendMessageOptions.RequireReceiver);
				} else if (cancelMethodName != null) {
					cancelSender.SendMessage(cancelMethodName, SendMessageOptions.RequireReceiver);
				}
			}
			
			if (OnCancelGameAction != GameAction.none) {
				WindowManager.ProcessGameAction(OnCancelGameAction, OnCancelGameActionData);
			}
			
			if (onCancelTrackEvent != null) {
				SWTracking.trackEvent(onCancelTrackEvent);
			}
		}
	}
	
	// public method
	public void SetButtonNames(string confirm, string cancel = "Cancel")
	{
		// hide button if no cancel text is set
		if (buttonCancel != null) {
			// A null cancel text hides the cancel button, centers confirm on x, and nulls the
			// field so that Start, LoadImage and SetButtonCancelData skip it.
			if (cancel == null) {
				buttonCancel.gameObject.SetActive(false);
				if (buttonConfirm != null) {
					buttonConfirm.transform.localPosition = new Vector3(0.0f, buttonConfirm.transform.localPosition.y,
																		buttonConfirm.transform.localPosition.z);
				}
				buttonCancel = null;
			} else {
				buttonCancel.gameObject.SetActive(true);
				buttonCancel.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString(cancel);
				SWHelper.AdjustHorizontalTextSize(buttonCancel.GetComponentInChildren<tk2dTextMesh>(), 3.4f, false);
			}
		}
		
		// An inactive confirm button, or a name starting with "facebook", leaves the label
		// unchanged.
		if (buttonConfirm != null && buttonConfirm.gameObject.activeSelf) {
			// adjust text
			if (confirm == null || !confirm.StartsWith("facebook")) {
				if (confirm == null) {
					confirm = "Ok";
				}
				
				buttonConfirm.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString(confirm);
				if (confirm.Equals("Ok")) {
					// special case: fixed size to make it look nice
					tk2dTextMesh textMesh = buttonConfirm.GetComponentInChildren<tk2dTextMesh>();
					// "Ok" gets a fixed scale of 0.22 and a width of 2.3; other labels hide the
					// first child sprite icon, move the text to x -0.12 and fit a width of 3.4.
					textMesh.scale = new Vector3(0.22f, 0.22f, 0);
					SWHelper.AdjustHorizontalTextSize(buttonConfirm.GetComponentInChildren<tk2dTextMesh>(), 2.3f, false);
				} else {
					//hide button icon if set
					tk2dSprite btnIcon = buttonConfirm.GetComponentInChildren<tk2dSprite>();
					if (btnIcon != null) {
						btnIcon.gameObject.SetActive(false);
					}
					
					tk2dTextMesh textMesh = buttonConfirm.GetComponentInChildren<tk2dTextMesh>();
					textMesh.transform.localPosition = new Vector3(-0.12f, textMesh.transform.localPosition.y,
																		textMesh.transform.localPosition.z);
					SWHelper.AdjustHorizontalTextSize(buttonConfirm.GetComponentInChildren<tk2dTextMesh>(), 3.4f, false);
				}
			}
		}
		// Set even when neither button exists, so Start never writes the default labels
		// afterwards.
		buttonTextSet = true;
	}
	
	// for translated strings
	public void SetContent(string headline, string description = "")
	{
		// Headline and description are passed to Lang.GetText as keys; SetContentRaw shows strings
		// unchanged.
		SWHelper.SetShadowText(textHeadline, Lang.GetText(SWGM.constants.LocDefault, headline, headline));

		if (textDescription != null) {
			textDescription.text = Lang.GetText(SWGM.constants.LocDefault, description, description);
		}
	}
	
	public void SetContentRaw(string headline, string description)
	{
		SWHelper.SetShadowText(textHeadline, headline);

		if (textDescription != null) {
			textDescription.text = description;
		}
	}
	
	public override void SetDownloadableImage(string shortCode, Vector2 offset)
	{
		// Only stores the values; Start hides the content when this is set, and loading starts in
		// OnPopInFinished.
		scImage = shortCode;
		offsetImage = new Vector3(offset.x, offset.y, 0.0f);
	}
	
	public override void SetDescriptionAnchor(string anchor)
	{
		if (textDescription != null) {
			SWHelper.SetTextByAnchor(textDescription, anchor, descExtents);
		}
		
		// overwrite default
		anchorSet = true;
	}
	
	/// <summary>
	/// Nullable so that "not set" keeps the anchored position.
	/// </summary>
	private Vector3? _descOffset = null;
	
	public override void SetDescriptionOffset(Vector3 offset)
	{
		_descOffset = offset;
	}
	
	public override void ButtonConfirmPressed()
	{
		SetGameActionProcessing(OnConfirmGameAction);
		
		// Must be set before base.ButtonConfirmPressed closes the window, so that ProcessActions
		// sees it.
		isConfirm = true;
		
		base.ButtonConfirmPressed();
	}
	
	public override void ButtonCancelPressed()
	{
		SetGameActionProcessing(OnCancelGameAction);

		base.ButtonCancelPressed();
	}
	
	// Callback
	public void SetConfirmCallback(GameObject sender, string method, object param = null)
	{
		// The callback is invoked later by method name through SendMessage on the sender.
		confirmSender = sender;
		confirmMethodName = method;
		confirmMethodParam = param;
	}

	public void SetCancelCallback(GameObject sender, string method, object param = null)
	{
		cancelSender = sender;
		cancelMethodName = method;
		cancelMethodParam = param;
	}

	// Gamesparks
	void GameSpark_getDownloadableImage()
	{
		// A cached copy is loaded with isCached true, so it is not stored again.
		string cachePath = ResourcesDownloadManager.GetCachePath(scImage);
		
		if (cachePath != null) {
			StartCoroutine(LoadImage(cachePath, true));
		} else {
			// If the response has no "url", no load starts and the hidden content and buttons stay
			// hidden.
			GameSparksController.current.SendAsyncGetDownloadableResponse(scImage, delegate(IDictionary<string, object> response) {
				if (response.ContainsKey("url")) {
					StartCoroutine(LoadImage(SWHelper.SafeStringCast(response["url"])));
				}
			});
		}
	}
	
	private IEnumerator LoadImage(string url, bool isCached = false)
	{
		// load
		wwwConfirm = new WWW(url);
		
		// wait for download to complete
		yield return wwwConfirm;
		
		// write to cache
		if (!isCached) {
			ResourcesDownloadManager.StoreImageInCache(wwwConfirm, scImage);
		}
		
		// A failed download is not shown (and StoreImageInCache skips it), but the content and
		// buttons still are.
		if (string.IsNullOrEmpty(wwwConfirm.error)) {
			textureImage = wwwConfirm.texture;
			// The pivot is the texture center, so offsetImage places the image's center.
			GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(textureImage,
				tk2dSpriteCollectionSize.Explicit(10.0f, 640.0f),
				new Rect(0, 0, textureImage.width, textureImage.height),
				new Vector2(textureImage.width * 0.5f, textureImage.height * 0.5f));

			go.transform.parent = goImagePlaceholder.transform;
			go.layer = LayerMask.NameToLayer("HUD");
			spriteImage = go.GetComponent<tk2dSprite>();
			spriteImage.scale = GetDownloadableImageScale();
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = offsetImage;
		}
		
		// free resources
		wwwConfirm.Dispose();
		wwwConfirm = null;
		
		// show content
		if (ContentParent != null) {
			ContentParent.gameObject.SetActive(true);
		} else {
			textDescription.gameObject.SetActive(true);
		}
		if (buttonCancel != null) {
			buttonCancel.gameObject.SetActive(true);
		}
		// A confirm button hidden through HideConfirmButton stays hidden.
		if (!confirmButtonIsHidden) {
			if (buttonConfirm != null) {
				buttonConfirm.gameObject.SetActive(true);
			}
		}

		if (!closeButtonIsHidden) {
			if (buttonCloseX != null) {
				buttonCloseX.gameObject.SetActive(true);
			}
		}
	}

	public override void HideConfirmButton()
	{
		// Sets the flag so that LoadImage does not show the button again.
		confirmButtonIsHidden = true;
		buttonConfirm.gameObject.SetActive(false);
	}
	
	public override void SetButtonConfirmType(string type)
	{
		// SetButtonType returns the button that replaces the field.
		buttonConfirm = SetButtonType(buttonConfirm, type);
	}
	
	public override void SetButtonCancelType(string type)
	{
		buttonCancel = SetButtonType(buttonCancel, type);
	}
	
	public override void SetButtonConfirmData(Hashtable data)
	{
		if (buttonConfirm != null) {
			buttonConfirm = InitButton(data, buttonConfirm, this);
		}
	}
	
	public override void SetButtonCancelData(Hashtable data)
	{
		if (buttonCancel != null) {
			buttonCancel = InitButton(data, buttonCancel, this);
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		
		if (wwwConfirm != null) {
			wwwConfirm.Dispose();
			wwwConfirm = null;
		}
		
		if (spriteImage != null) {
			// Destroys the sprite collection object made by CreateFromTexture, together with the
			// sprite.
			GameObject.Destroy(spriteImage.Collection.gameObject);
		}
		
		if (textureImage != null) {
			Texture2D.Destroy(textureImage);
			textureImage = null;
		}
	}
}
