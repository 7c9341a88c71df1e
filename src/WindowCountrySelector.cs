/*
 * Scrollable list of countries with one entry per CountryCode name, sorted by localized name and
 * built from a template on each pop-in. The code stored for the user at Awake is kept apart from
 * the selected code. Clicking an entry changes the selection, updates the checkmarks and fires the
 * select delegate. After the close animation, the confirm delegate receives the selected code and
 * the cancel delegate receives the stored code. Init can scroll the list so that the selected
 * entry sits near the middle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WindowCountrySelector : Window
{
	// layout
	public tk2dTextMesh textHeadline;
	public tk2dUIScrollableArea scrollableArea;
	
	// list item
	public CountryElementController baseElement;
	
	public bool centerSelected = false;
	
	private bool isConfirm = false;
	
	private string storedCountryCode;
	private string selectedCountryCode;
	
	// Delegates
	private event System.Action<string> onSelectElement;
	private event System.Action<string> onWindowClosedWithConfirm;
	private event System.Action<string> onWindowClosedWithCancel;

	/// <summary>
	/// Orders codes by their "country_" localized names using string.CompareTo.
	/// </summary>
	private class CountryNameCompare : IComparer
	{
	    public int Compare(object x, object y)
	    {
			string a = SWHelper.GetLocalizedString("country_" + SWHelper.SafeStringCast(x));
			string b = SWHelper.GetLocalizedString("country_" + SWHelper.SafeStringCast(y));
			return a.CompareTo(b);
	    }
	}

	// Events
	
	public virtual void OnEnable() {
		SWGM.On_UpdateOwnCountryFlag += UpdateOwnCountryFlag;
	}
	
	public virtual void OnDisable() {
		// Unsubscribing here matches the subscription in OnEnable, so a disabled window receives
		// no flag updates.
		SWGM.On_UpdateOwnCountryFlag -= UpdateOwnCountryFlag;
	}

	// Init
	public override void Awake()
	{
		base.Awake();
		baseElement.gameObject.SetActive(false);
		
		// Both codes start from the user's stored country.
		storedCountryCode = SWUserData.shared.CountryCode;
		selectedCountryCode = storedCountryCode;
	}

	private void Start () {
		textHeadline.text = SWHelper.GetLocalizedString("Select your country");
	}
	
	private void Update () {

	}
	
	// life cycle
	public override void OnPopInFinished()
	{
		base.OnPopInFinished();
		
		// Builds the list and resets the scroll position each time the pop-in finishes.
		Init(true);
	}

	public override void OnPopOutFinished()
	{
		base.OnPopOutFinished();

		if (isConfirm) {
			if (onWindowClosedWithConfirm != null) {
				onWindowClosedWithConfirm(selectedCountryCode);
			}
		} else { // is cancel
			if (onWindowClosedWithCancel != null) {
				// Cancel hands back the stored code so that the caller can revert any preview.
				onWindowClosedWithCancel(storedCountryCode);
			}
		}
	}

	private void UpdateOwnCountryFlag()
	{
	}
	
	// Function to Initialize window content
	public void Init(bool resetPosition = false)
	{
		// get sorted country code list (sorted by localized string)
		ArrayList codeList = new ArrayList(System.Enum.GetNames(typeof(CountryCode)));
		// Sorting by localized name puts the list in alphabetical order for the current language.
		codeList.Sort(new CountryNameCompare());
		
		// create entries
		baseElement.gameObject.SetActive(true);
		
		// The first entry takes the template's position, and each later entry is placed one step
		// below.
		Vector3 currentPos = baseElement.transform.localPosition;

		float entryHeight = 0.0f;
		// Each step is 110% of the background height.
		float entryHeightOverlapp = 1.1f;
		
		float entryHeightTotal = 0.0f;
		
		float selectedContentOffsetY = 0.0f;

		foreach (string code in codeList) {
			// new entry
			CountryElementController newElementController = (CountryElementController)UnityEngine.Object.Instantiate(baseElement);
			newElementController.gameObject.transform.parent = baseElement.gameObject.transform.parent;
			newElementController.transform.localScale = baseElement.transform.localScale;
			newElementController.transform.localPosition = currentPos;
			newElementController.parentWindow = this;

			// Set Country Name
			// prefix "country_" for quickly finding translation strings
			newElementController.textCountry.text = SWHelper.GetLocalizedString("country_" + code); 
			// Set Flag Sprite
			if (newElementController.spriteFlag.GetSpriteIdByName("flag_" + code) > 0) {
				// The flag sprite is set only when the lookup returns an id above 0; otherwise the
				// template's sprite stays.
				newElementController.spriteFlag.SetSprite("flag_" + code);
			}
			// set button
			newElementController.countryCode = code;

			// set selected
			if (code.Equals(selectedCountryCode)) {
				newElementController.goChecker.SetActive(true);
				
				// The height sum of all entries above the selected one, used below to center it.
				selectedContentOffsetY = entryHeightTotal;
			} else {
				newElementController.goChecker.SetActive(false);
			}
			
			// calculate position for next entry
			if (entryHeight == 0.0f) {// use first entry to calculate common height
				// The first entry's background bounds set the step for every entry.
				Bounds bounds = newElementController.background.GetComponent<Renderer>().bounds;
				
				// entry height on y axis (pos of move down)
				entryHeight = bounds.size.y * entryHeightOverlapp;
			}
			entryHeightTotal += entryHeight;
			currentPos = currentPos + new Vector3(0.0f, -entryHeight, 0.0f);
		}
		// Total minus half a step, but at least one step: 200 entries of height 1.1 give 220 -
		// 0.55 = 219.45.
		scrollableArea.ContentLength = Mathf.Max(entryHeight, entryHeightTotal - entryHeight * 0.5f);
		
		// center content / show selected
		float centerContentOffsetY = 0.0f;
		
		if (scrollableArea.ContentLength > scrollableArea.VisibleAreaLength) {
			// Example: visible 10, step 1, selected at 50, content 100 gives min(90, 50 - 4.5) =
			// 45.5; a selection near the top can give a negative value.
			centerContentOffsetY = Mathf.Min(scrollableArea.ContentLength - scrollableArea.VisibleAreaLength, selectedContentOffsetY - (scrollableArea.VisibleAreaLength - entryHeight) * 0.5f);
		}
		
		baseElement.gameObject.SetActive(false);
		
		if (resetPosition) {
			if (centerSelected) {
				// Only this branch uses the centering offset; otherwise the list starts at the
				// top.
				scrollableArea.contentContainer.transform.localPosition = new Vector3 (0, centerContentOffsetY, 0);
			} else {
				scrollableArea.contentContainer.transform.localPosition = Vector3.zero;
			}
		}
	}

	private void ClearContent()
	{
		CountryElementController[] ecs = transform.GetComponentsInChildren<CountryElementController>();
		foreach (CountryElementController ec in ecs) {
			// Skips the template so that later Init calls can still clone it.
			if (ec != baseElement) {
				UnityEngine.Object.DestroyImmediate(ec.gameObject);
			}
		}
	}
	
	// update current checkbox state
	private void UpdateCountryList()
	{
		// Without includeInactive, inactive objects such as the hidden template are not returned.
		CountryElementController[] ecs = transform.GetComponentsInChildren<CountryElementController>();
		foreach (CountryElementController ec in ecs) {
			if (ec.countryCode.Equals(selectedCountryCode)) {
				ec.goChecker.SetActive(true);
			} else {
				ec.goChecker.SetActive(false);
			}
		}
	}
	
	// remember cancel state
	public override void ButtonCancelPressed()
	{
		isConfirm = false;
		
		base.ButtonCancelPressed();
	}
	
	// remember confirm state
	public override void ButtonConfirmPressed()
	{
		isConfirm = true;
		
		base.ButtonConfirmPressed();
	}
	
	// called when country element is clicked
	public void OnSelectElementButtonPressed(string countryCode)
	{
		// Selecting the country that is already selected does nothing and fires no delegate.
		if (!selectedCountryCode.Equals(countryCode)) {
			// remember new selected country code
			selectedCountryCode = countryCode;
			
			// update states in country list
			UpdateCountryList();
			
			// Delegate: called when a new element is selected
			if (onSelectElement != null) {
				onSelectElement(countryCode);
			}
		}
	}
	
	#region Callback registration
	public void SetOnSelectElementDelegate(System.Action<string> callback)
	{
		// Assignment replaces any earlier handler instead of adding one.
		onSelectElement = callback;
	}
	
	public void SetOnWindowClosedWithConfirmDelegate(System.Action<string> callback)
	{
		onWindowClosedWithConfirm = callback;
	}

	public void SetOnWindowClosedWithCancelDelegate(System.Action<string> callback)
	{
		onWindowClosedWithCancel = callback;
	}
	#endregion
}
