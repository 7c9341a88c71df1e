/*
 * Static helpers for the UI and game layer: walking up the transform hierarchy, applying
 * Hashtable-driven settings to tk2d buttons and text meshes, formatting numbers, prices and times
 * through localized placeholder strings, converting loosely typed Hashtable values, building rows
 * of sprites, and fitting collider bounds to rendered meshes. Data mostly arrives in Hashtables
 * whose numeric values can be int, long, float, double or string, so the Safe*Cast methods sit
 * under almost every reader here. Localized text goes through
 * WindowManager.GetLocalizedPlaceholderExchangedString, with tokens such as "#value#" passed in a
 * Hashtable. The only state kept between calls is the lazily filled _unitPerPixel cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GameSparks.Core;

public class SWHelper
{
	public static bool?     _is4xRetina = null;
	/// <summary>
	/// Cache behind unitPerPixel; null means not computed yet, and setting it back to null makes
	/// the next read measure the current camera again.
	/// </summary>
	public static Vector2?  _unitPerPixel = null;

	#region Parsing

	/// <summary>
	/// Walks from the given object up through its parents and returns the first
	/// PatternLayerController found, checking the object itself first; reaching the root without a
	/// match, or passing null, gives null with no log.
	/// </summary>
	public static PatternLayerController FindAppropriatePatternLayerController(GameObject go)
	{
		PatternLayerController resultController = null;
		while (go != null) {
			resultController = go.GetComponent<PatternLayerController>();
			if (resultController != null)
			{
				break;
			}
			if (go.transform.parent == null)
				return null;
			go = go.transform.parent.gameObject;
		}
		return resultController;
	}
	/// <summary>
	/// Same upward search as the layer version, but for PatternController, and it logs a warning
	/// when the root is reached without a match.
	/// </summary>
	public static PatternController FindAppropriatePatternController(GameObject go)
	{
		PatternController resultController = null;
		while (go != null) {
			resultController = go.GetComponent<PatternController>();
			if (resultController != null)
			{
				break;
			}
			if (go.transform.parent == null)
			{
				Debug.LogWarning("No Pattern Controller found!");
				return null;
			}
			go = go.transform.parent.gameObject;
		}
		return resultController;
	}

	#endregion

	/// <summary>
	/// Multiplies local scales component by component from the object up to the root, ignoring
	/// rotation; a child at (2,2,1) under a parent at (0.5,0.5,1) gives (1,1,1).
	/// </summary>
	public static Vector3 GetWorldScale(GameObject go)
	{
		Vector3 scale = Vector3.one;
		Transform objTransform = go.transform;
		while (objTransform!=null)
		{
			scale = new Vector3(scale.x*objTransform.localScale.x,scale.y*objTransform.localScale.y,scale.z*objTransform.localScale.z);
			if (objTransform.parent!=null)
			{
				objTransform=objTransform.parent;
			}
			else
			{
				objTransform = null;
			}
		}
		return scale;
	}

	//INIT
	public static tk2dUIItem InitButtonWithData(tk2dUIItem button, Hashtable htButton) {
		// Each key is optional and applied only when present; the Hashtable values are read
		// through the Safe casts, except "locked" and "hide", which are unboxed as bool and throw
		// if stored as anything else.
		if (htButton.ContainsKey("position"))
		{
			Vector3 buttonPos = button.transform.localPosition;
			// When "position" is given without "z", the button ends up at z -1 rather than keeping
			// its old depth.
			buttonPos.z = -1.0f;
			Hashtable htPos = (Hashtable)htButton["position"];
			if (htPos.ContainsKey("x"))
			{
				buttonPos.x = SafeFloatCast(htPos["x"]);
			}
			if (htPos.ContainsKey("y"))
			{
				buttonPos.y = SafeFloatCast(htPos["y"]);
			}
			if (htPos.ContainsKey("z"))
			{
				buttonPos.z = SafeFloatCast(htPos["z"]);
			}
			button.transform.localPosition = buttonPos;
		}

		// The title fit below reads the collider's width, so the new size has to be in place
		// before the text is measured.
		if (htButton.ContainsKey("dimensions")) //has to be before "title" and "textScale"!
		{
			float buttonDimensionsX = 0.0f;
			float buttonDimensionsY = 0.0f;
			Hashtable htDim = (Hashtable)htButton["dimensions"];
			if (htDim.ContainsKey("x"))
			{
				buttonDimensionsX = SafeFloatCast(htDim["x"]);
			}
			if (htDim.ContainsKey("y"))
			{
				buttonDimensionsY = SafeFloatCast(htDim["y"]);
			}
			Window.SetButtonDimensions(button, buttonDimensionsX, buttonDimensionsY);
		}

		if (htButton.ContainsKey("title"))
		{
			tk2dTextMesh buttonTextMesh = button.GetComponentInChildren<tk2dTextMesh>();

			// "textScale" is only read inside the "title" branch, so it has no effect on a button
			// without a title; missing axes keep the mesh's current scale.
			if (buttonTextMesh != null && htButton.ContainsKey("textScale"))
			{
				float textScaleX = buttonTextMesh.scale.x;
				float textScaleY = buttonTextMesh.scale.y;
				Hashtable htScale = (Hashtable)htButton["textScale"];
				if (htScale.ContainsKey("x"))
				{
					textScaleX = SafeFloatCast(htScale["x"]);
				}
				if (htScale.ContainsKey("y"))
				{
					textScaleY = SafeFloatCast(htScale["y"]);
				}
				buttonTextMesh.scale = new Vector3(textScaleX, textScaleY, buttonTextMesh.scale.z);
			}
			if (buttonTextMesh != null)
			{
				buttonTextMesh.text = GetLocalizedString(SafeStringCast(htButton["title"]));
				// The limit is 80% of the collider's width in local units: a collider 10 world
				// units wide on a button with world scale x of 2 is 5 local units, so the text may
				// be at most 4.
				SWHelper.AdjustHorizontalTextSize(buttonTextMesh, button.GetComponent<Collider>().bounds.size.x / SWHelper.GetWorldScale(button.gameObject).x * 0.8f);
			}
			
		}
		
		if (htButton.ContainsKey("color"))
		{
			// SetButtonType returns the button to use from here on, and the later steps and the
			// return value use that returned instance.
			button = Window.SetButtonType(button, SafeStringCast(htButton["color"]));
		}
		
		if (htButton.ContainsKey("locked"))
		{
			if ((bool)htButton["locked"])
			{
				// Disabling the tk2dUIItem component leaves the button visible, unlike "hide",
				// which deactivates the whole GameObject.
				button.enabled = false;
			}
			else
			{
				button.enabled = true;
			}
		}
		
		if (htButton.ContainsKey("hide"))
		{
			if ((bool)htButton["hide"])
			{
				button.gameObject.SetActive(false);
			}
			else
			{
				button.gameObject.SetActive(true);
			}
		}
		
		if (htButton.ContainsKey("id"))
		{
			button.name = SWHelper.SafeStringCast(htButton["id"]);
		}
		return button;
	}

	/// <summary>
	/// Squeezes a text mesh horizontally so its estimated width fits maxWidth; the x scale is
	/// derived from the y scale, so an existing squeeze is undone before measuring and repeated
	/// calls do not compound.
	/// </summary>
	public static void AdjustHorizontalTextSize(tk2dTextMesh text, float maxWidth, bool recursive=false, bool allAxis=false)
	{
		if (text == null) {
			SWDebug.LogWarning("text == null!");
			return;
		}

		// Resets x to y so the measurement below reflects the unsqueezed text.
		text.scale = new Vector3(text.scale.y, text.scale.y, text.scale.z);
		
		Bounds boundsTitle = text.GetEstimatedMeshBoundsForString(text.text);

		// Text that already fits keeps the reset, equal x and y scale. Example: width 200,
		// maxWidth 150, y scale 1 gives x scale 0.75, and with allAxis y becomes 0.75 too.
		if (boundsTitle.size.x > maxWidth)
		{
			if (recursive) {
				// GetComponentsInChildren includes the mesh itself, so the recursive case scales
				// it along with every child mesh, all from the same base scale and measured width.
				tk2dTextMesh[] textMeshes = text.gameObject.GetComponentsInChildren<tk2dTextMesh>();
				Vector3 baseScale = text.scale;
				foreach(tk2dTextMesh textMesh in textMeshes)
				{
					textMesh.scale = allAxis ?
						new Vector3(maxWidth / boundsTitle.size.x * baseScale.y, maxWidth / boundsTitle.size.x * baseScale.y, baseScale.z) :
						new Vector3(maxWidth / boundsTitle.size.x * baseScale.y, baseScale.y, baseScale.z);
				}
			} else {
				text.scale = allAxis ?
					new Vector3(maxWidth / boundsTitle.size.x * text.scale.y, maxWidth / boundsTitle.size.x * text.scale.y, text.scale.z) :
					new Vector3(maxWidth / boundsTitle.size.x * text.scale.y, text.scale.y, text.scale.z);
			}
			
		}
	}
	
	/// <summary>
	/// Shrinks x and y together in steps of 0.01, starting from the x scale and re-measuring after
	/// each step, until the text height fits maxHeight or the next step would go below 0.06; from
	/// 0.1 it can try 0.09 down to 0.06 and then stops even if still too tall.
	/// </summary>
	public static void AdjustTextScaleOnHeight(tk2dTextMesh text, float maxHeight)
	{
		Bounds boundsTitle = text.GetEstimatedMeshBoundsForString(text.text);
		while ( boundsTitle.size.y > maxHeight)
		{
			float newScale = text.scale.x;
			newScale -= 0.01f;
			if (newScale < 0.06f) {
				break;
			}
			text.scale = new Vector3(newScale, newScale, text.scale.z);
			boundsTitle = text.GetEstimatedMeshBoundsForString(text.text);
		}
	}

	public static void SetShadowText(tk2dTextMesh textMesh, string stringText) {
		SetTextInAllChildren(textMesh, stringText);
	}

	/// <summary>
	/// Writes the same string into the mesh and every tk2dTextMesh under it, so stacked copies such
	/// as shadows stay in sync.
	/// </summary>
	public static void SetTextInAllChildren(tk2dTextMesh textMesh, string stringText) {
		SetTextInAllChildren(textMesh.gameObject, stringText);
	}

	public static void SetTextInAllChildren(GameObject go, string stringText) {
		tk2dTextMesh[] textMeshes = go.GetComponentsInChildren<tk2dTextMesh>();
		foreach(tk2dTextMesh textMesh in textMeshes)
		{
			textMesh.text = stringText;
		}
	}


	/// <summary>
	/// Maps the anchor name to a TextAnchor; any string other than the eight listed leaves the
	/// anchor unchanged.
	/// </summary>
	public static void SetTextByAnchor(tk2dTextMesh textMesh, string anchor)
	{
		if (textMesh == null) {
			return;
		} 
		
		if (anchor.Equals("upperLeft"))
		{
			textMesh.anchor = TextAnchor.UpperLeft;
		}
		else if (anchor.Equals("upperCenter"))
		{
			textMesh.anchor = TextAnchor.UpperCenter;
		}
		else if (anchor.Equals("upperRight"))
		{
			textMesh.anchor = TextAnchor.UpperRight;
		}
		else if (anchor.Equals("middleLeft"))
		{
			textMesh.anchor = TextAnchor.MiddleLeft;
		}
		else if (anchor.Equals("middleRight"))
		{
			textMesh.anchor = TextAnchor.MiddleRight;
		}
		else if (anchor.Equals("lowerLeft"))
		{
			textMesh.anchor = TextAnchor.LowerLeft;
		}
		else if (anchor.Equals("lowerCenter"))
		{
			textMesh.anchor = TextAnchor.LowerCenter;
		}
		else if (anchor.Equals("lowerRight"))
		{
			textMesh.anchor = TextAnchor.LowerRight;
		}
	}
	
	/// <summary>
	/// Like the two-argument form but also moves the mesh to the matching edge or corner, with
	/// extents taken as offsets from the local origin, keeping its z; unknown names change neither
	/// anchor nor position.
	/// </summary>
	public static void SetTextByAnchor(tk2dTextMesh textMesh, string anchor, Vector2 extents)
	{
		if (textMesh == null) {
			return;
		} 
		
		if (anchor.Equals("upperLeft"))
		{
			textMesh.anchor = TextAnchor.UpperLeft;
			textMesh.transform.localPosition = new Vector3(-extents.x, extents.y, textMesh.transform.localPosition.z);
		}
		else if (anchor.Equals("upperCenter"))
		{
			textMesh.anchor = TextAnchor.UpperCenter;
			textMesh.transform.localPosition = new Vector3(0, extents.y, textMesh.transform.localPosition.z);
		}
		else if (anchor.Equals("upperRight"))
		{
			textMesh.anchor = TextAnchor.UpperRight;
			textMesh.transform.localPosition = new Vector3(extents.x, extents.y, textMesh.transform.localPosition.z);
		}
		else if (anchor.Equals("middleLeft"))
		{
			textMesh.anchor = TextAnchor.MiddleLeft;
			textMesh.transform.localPosition = new Vector3(-extents.x, 0, textMesh.transform.localPosition.z);
		}
		else if (anchor.Equals("middleRight"))
		{
			textMesh.anchor = TextAnchor.MiddleRight;
			textMesh.transform.localPosition = new Vector3(extents.x, 0, textMesh.transform.localPosition.z);
		}
		else if (anchor.Equals("lowerLeft"))
		{
			textMesh.anchor = TextAnchor.LowerLeft;
			textMesh.transform.localPosition = new Vector3(-extents.x, -extents.y, textMesh.transform.localPosition.z);
		}
		else if (anchor.Equals("lowerCenter"))
		{
			textMesh.anchor = TextAnchor.LowerCenter;
			textMesh.transform.localPosition = new Vector3(0, -extents.y, textMesh.transform.localPosition.z);
		}
		else if (anchor.Equals("lowerRight"))
		{
			textMesh.anchor = TextAnchor.LowerRight;
			textMesh.transform.localPosition = new Vector3(extents.x, -extents.y, textMesh.transform.localPosition.z);
		}
	}
	
	
	/// <summary>
	/// Copies every entry of mergeHashtable into sourceHashtable in place, overwriting equal keys;
	/// the foreach casts each key to string, so a non-string key throws.
	/// </summary>
	public static void MergeHashtables(Hashtable sourceHashtable, Hashtable mergeHashtable)
	{
		foreach (string key in mergeHashtable.Keys)
		{
			if(sourceHashtable.ContainsKey(key))
			{
				sourceHashtable[key] = mergeHashtable[key];
			}
			else
			{
				sourceHashtable.Add(key, mergeHashtable[key]);
			}
		}
	}

	/// <summary>
	/// "N0" rounds to a whole number and adds the current culture's group separators, e.g. 1234567
	/// in an English culture becomes "1,234,567".
	/// </summary>
	public static string GetScoreFormat(long score)
	{
		return  score.ToString("N0");
	}
	
	public static string GetMetersFormat(long score)
	{
		return  score.ToString("N0");
	}
	
	public static string GetMetersFormatWithUnit(int meters)
	{
		return SWHelper.GetMetersFormatWithUnit((long)meters);
	}
	
	public static string GetMetersFormatWithUnit(long meters)
	{
		Hashtable placeholders = new Hashtable();
		placeholders.Add("#value#", string.Empty + GetMetersFormat(meters));
		return SWHelper.GetLocalizedPlaceholderExchangedString("format_meters_with_unit", placeholders);
	}

	/// <summary>
	/// Input is meters; below 1000 km one decimal is shown, so 1234 m becomes "1.2", while
	/// 1,500,000 m is 1500 km and is shown grouped with no decimals.
	/// </summary>
	public static string GetKilometersFormatWithUnit(long meters)
	{
		float km = meters * 0.001f;
		if ( km < 1000)
		{
			Hashtable placeholders = new Hashtable();
			placeholders.Add("#value#", string.Empty + (km).ToString("0.0"));
			return SWHelper.GetLocalizedPlaceholderExchangedString("format_kilometers_with_unit", placeholders);
		}
		else
		{
			Hashtable placeholders = new Hashtable();
			placeholders.Add("#value#", string.Empty + (km).ToString("N0"));
			return SWHelper.GetLocalizedPlaceholderExchangedString("format_kilometers_with_unit", placeholders);
		}
	}

	//apply negative red color
	public static string GetCurrencyFormat(float price, bool hasColor=false)
	{
		// The color code prefixed to the text is chosen only by the sign of the price.
		if (hasColor) {
			return ((price < 0)?"^Cff0000ff":"^Cffffffff") + price.ToString ("N0");
		}
		// "N0" rounds a float price, so 12.6 shows as "13".
		return price.ToString ("N0");
	}

	public static string GetMultiplicatorFormat(float multi)
	{
		Hashtable placeholders = new Hashtable();
		// Concatenation uses the default float text form, so 1.5 appears as "1.5" and 2 as "2".
		placeholders.Add("#value#", string.Empty + multi);
		return SWHelper.GetLocalizedPlaceholderExchangedString("format_multiplicator", placeholders);
	}

	public static string GetMultiplicatorFormat(int multi)
	{
		Hashtable placeholders = new Hashtable();
		placeholders.Add("#value#", string.Empty + multi);
		return SWHelper.GetLocalizedPlaceholderExchangedString("format_multiplicator", placeholders);
	}

	public static string GetLevelUpCostFormat(int level, string shortCode, bool shortFormat=true)
	{
		// The level-up table is chosen by prefix: shortcodes starting with "CHAR" use the
		// character table, all others the mount table.
		Hashtable htLevelUps = shortCode.StartsWith("CHAR")? SWVStoreData.shared.GetGameDataLevelUpCharacters(): SWVStoreData.shared.GetGameDataLevelUpMounts();

		// Looks up the cost of the next level: level 3 reads entry "l4".
		string key = "l"+(level+1);

		Hashtable levelUpData = (Hashtable)htLevelUps[key];
		int nextCost = SafeIntCast(levelUpData["cost"]);

		// The same table can hold a per-item entry keyed by shortCode whose "costmulti" scales the
		// cost and is floored: 1000 with 1.5 gives 1500.
		if (htLevelUps.Contains(shortCode)) {
			Hashtable itemData = (Hashtable)htLevelUps[shortCode];
			if (itemData.ContainsKey("costmulti")) {
				nextCost = Mathf.FloorToInt(((float)nextCost) * SafeFloatCast(itemData["costmulti"]));
			}
		}

		// Both branches fill identical placeholders and differ only in the localization key.
		if (shortFormat) {
			Hashtable placeholders = new Hashtable();
			placeholders.Add("#value#", SWHelper.GetCurrencyFormat(nextCost));
			placeholders.Add("#currency#", SWGM.constants.charGold);
			return SWHelper.GetLocalizedPlaceholderExchangedString("format_levelup_cost", placeholders);
		} else {
			Hashtable placeholders = new Hashtable();
			placeholders.Add("#value#", SWHelper.GetCurrencyFormat(nextCost));
			placeholders.Add("#currency#", SWGM.constants.charGold);
			return SWHelper.GetLocalizedPlaceholderExchangedString("format_levelup_cost_big", placeholders);	
		}

	}

	//currency1 = GOLD
	//currency2 = PREMIUM CURRENCY
	//currency3 = LIFE
	public static string GetPriceStringForVirtualItem(string shortCode) {

		Hashtable htItem = SWVStoreData.shared.GetVirtualItemData(shortCode);

		return GetPriceStringForVirtualItem(htItem);
	}

	/// <summary>
	/// A null item yields a literal marker text instead of throwing.
	/// </summary>
	public static string GetPriceStringForVirtualItem(Hashtable htItem) {

		if ((object)htItem==null) {
			return "<null>";
		}

		int itemPriceGems = SafeIntCast(htItem["currency1Cost"]);
		int itemPriceSkulls = SafeIntCast(htItem["currency2Cost"]);
		int itemPriceHearts = SafeIntCast(htItem["currency3Cost"]);
		
		// Currency priority is currency2, then currency3, then currency1; the last branch is taken
		// even when its cost is 0, so an item with no costs shows a zero price in that currency.
		if (itemPriceSkulls > 0) {
			Hashtable placeholders = new Hashtable();
			placeholders.Add("#price#", SWHelper.GetCurrencyFormat(itemPriceSkulls));
			placeholders.Add("#currency#", SWGM.constants.charSkulls);
			
			return SWHelper.GetLocalizedPlaceholderExchangedString("format_price", placeholders);
		} else if (itemPriceHearts > 0) {
			Hashtable placeholders = new Hashtable();
			placeholders.Add("#price#", SWHelper.GetCurrencyFormat(itemPriceHearts));
			placeholders.Add("#currency#", SWGM.constants.charHearts);
			
			return SWHelper.GetLocalizedPlaceholderExchangedString("format_price", placeholders);
		} else {
			Hashtable placeholders = new Hashtable();
			placeholders.Add("#price#", SWHelper.GetCurrencyFormat(itemPriceGems));
			placeholders.Add("#currency#", SWGM.constants.charGold);

			return SWHelper.GetLocalizedPlaceholderExchangedString("format_price", placeholders);
		}
	}

	/// <summary>
	/// Checks currencies in the order currency2, currency1, currency3, which differs from the price
	/// methods, and returns an empty string when none is positive.
	/// </summary>
	public static string GetCurrencySymbolForVirtualItem(string shortCode) {
		Hashtable htItem = SWVStoreData.shared.GetVirtualItemData(shortCode);
		int itemPriceSkulls = SafeIntCast(htItem["currency2Cost"]);
		if (itemPriceSkulls > 0) {
			return SWGM.constants.charSkulls;
		}

		int itemPriceGems = SafeIntCast(htItem["currency1Cost"]);
		if (itemPriceGems > 0) {
			return SWGM.constants.charGold;
		}

		int itemPriceHearts = SafeIntCast(htItem["currency3Cost"]);
		if (itemPriceHearts > 0) {
			return SWGM.constants.charHearts;
		} 

		return string.Empty;
	}

	/// <summary>
	/// Returns only the formatted number, with the same currency order as
	/// GetPriceStringForVirtualItem, and "0" when no cost is positive.
	/// </summary>
	public static string GetPriceForVirtualItem(string shortCode) {

		Hashtable htItem = SWVStoreData.shared.GetVirtualItemData(shortCode);

		float itemPriceSkulls = SafeFloatCast(htItem["currency2Cost"]);
		if (itemPriceSkulls > 0) {
			return SWHelper.GetCurrencyFormat(itemPriceSkulls);
		}

		float itemPriceHearts = SafeFloatCast(htItem["currency3Cost"]);
		if (itemPriceHearts > 0) {
			return SWHelper.GetCurrencyFormat(itemPriceHearts);
		}

		float itemPriceGems = SafeFloatCast(htItem["currency1Cost"]);
		if (itemPriceGems > 0) {
			return SWHelper.GetCurrencyFormat(itemPriceGems);
		}

		return "0";
	}

	public static string timeRepresentationOfTimeInSeconds(float time) {
		return timeRepresentationOfTimeInSeconds(time, SWTimerRepresentation.hhmmss);
	}
	
	/// <summary>
	/// Unrecognized strings, including "hhmm" itself, fall through to hhmm.
	/// </summary>
	public static SWTimerRepresentation timeRepresentation(string stringTimerRepresentation)
	{
		if (stringTimerRepresentation.Equals("hhmmss"))
		{
			return SWTimerRepresentation.hhmmss;
		}
		else if (stringTimerRepresentation.Equals("hhhmmss"))
		{
			return SWTimerRepresentation.hhhmmss;
		}
		else if(stringTimerRepresentation.Equals("ddDhhHmmM"))
		{
			return SWTimerRepresentation.ddDhhHmmM;
		}
		else if(stringTimerRepresentation.Equals("ddDhhHmmM_short"))
		{
			return SWTimerRepresentation.ddDhhHmmM_short;
		}
		
		return SWTimerRepresentation.hhmm;
	}
	
	/// <summary>
	/// Splits floored seconds into days, hours, minutes and seconds. Example 90061 s is 1 d, 1 h, 1
	/// min, 1 s: hhmmss gives "01:01:01" with the day dropped, hhhmmss "25:01:01", ddDhhHmmM "1d 1h
	/// 1m", ddDhhHmmM_short "01d 01h", and hhmm "1:01 h".
	/// </summary>
	public static string timeRepresentationOfTimeInSeconds(float time, SWTimerRepresentation timerRepresentation) {
		
		int timeInSeconds = Mathf.FloorToInt(time);
		
		int days = timeInSeconds/86400;
		int hours = (timeInSeconds-days*86400)/3600;
		int minutes = (timeInSeconds-days*86400-hours*3600)/60;
		// Taking the remainder of the total works because a day and an hour are both whole
		// multiples of 60 seconds.
		int seconds = timeInSeconds%60;
		
		string timeStamp = "";
		if (timerRepresentation == SWTimerRepresentation.hhmmss)
		{
			// The hhmmss form never shows days, so anything of a day or more wraps within 0 to 23
			// hours.
			if (hours > 0) {
				timeStamp = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
			} else {
				timeStamp = string.Format("{0:00}:{1:00}", minutes, seconds);
			}
		}
		else if(timerRepresentation == SWTimerRepresentation.ddDhhHmmM)
		{
			timeStamp = string.Format("{0:0}d {1:0}h {2:0}m", days, hours, minutes);
		}
		else if (timerRepresentation == SWTimerRepresentation.hhhmmss) {

			if (days > 0) {
				timeStamp = string.Format("{0:00}:{1:00}:{2:00}", hours+days*24, minutes, seconds);
			} else if (hours > 0) {
				timeStamp = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
			} else  {
				timeStamp = string.Format("{0:00}:{1:00}", minutes, seconds);
			}


		}
		else if (timerRepresentation == SWTimerRepresentation.ddDhhHmmM_short) {
			if (days > 0) {
				timeStamp = string.Format("{0:00}d {1:00}h", days, hours);
			} else if (hours > 0) {
				timeStamp = string.Format("{0:00}h {1:00}m", hours, minutes);
			} else  {
				timeStamp = string.Format("{0:00}m {1:00}s", minutes, seconds);
			}
			
		} else {
			// The hhmm form shows only the largest nonzero unit: 150 s gives "02 m", 45 s gives
			// "45 s".
			if (hours > 0)
			{
				timeStamp = string.Format("{0:0}:{1:00} h", hours, minutes);
			}
			else if (minutes > 0)
			{
				timeStamp = string.Format("{0:00} m", minutes);
			}
			else {
				timeStamp = string.Format("{0:00} s", seconds);
			}
		}

		return timeStamp;
	}
	
	/**
	 * Return the timezone offset in milliseconds
	 */
	public static int timezoneOffsetInMilliseconds() {
		// The offset is taken for the current local time, so it includes daylight saving when
		// active; UTC+2 gives 7,200,000.
		System.TimeZone localZone = System.TimeZone.CurrentTimeZone;
		
		return (int)localZone.GetUtcOffset(System.DateTime.Now).TotalMilliseconds;
	}

	public static string escapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}

	public static string clientVersionString
	{
		// Joins the client, asset and localization version values read from SWGM.shared, each
		// after its letter label.
		get { return "V "+SWGM.shared.clientVersion+" A "+SWGM.shared.currentAssetVersion+" L "+SWGM.shared.currentLocalizationVersion; }
	}

	/// <summary>
	/// Maps the device language to a two-letter code; Unknown and every language not listed return
	/// the same fallback text.
	/// </summary>
	public static string GetLanguageCodeString(SystemLanguage name) {

		switch(name)
		{
		case 			SystemLanguage.Afrikaans:		return "AF";
		case 			SystemLanguage.Arabic:			return "AR";
		case 			SystemLanguage.Basque:			return "BA";
		case 			SystemLanguage.Belarusian:		return "BE";
		case 			SystemLanguage.Bulgarian:		return "BG";
		case 			SystemLanguage.Catalan:			return "CA";
		case 			SystemLanguage.Chinese:			return "ZH";
		case 			SystemLanguage.Czech:			return "CS";
		case 			SystemLanguage.Danish:			return "DA";
		case 			SystemLanguage.Dutch:			return "NL";
		case 			SystemLanguage.English:			return "EN";
		case 			SystemLanguage.Estonian:		return "ET";
		case 			SystemLanguage.Faroese:			return "FA";
		case 			SystemLanguage.Finnish:			return "FI";
		case 			SystemLanguage.French:			return "FR";
		case 			SystemLanguage.German:			return "DE";
		case 			SystemLanguage.Greek:			return "EL";
		case 			SystemLanguage.Hebrew:			return "HE";
		case 			SystemLanguage.Hungarian:		return "HU";
		case 			SystemLanguage.Icelandic:		return "IS";
		case 			SystemLanguage.Indonesian:		return "ID";
		case 			SystemLanguage.Italian:			return "IT";
		case 			SystemLanguage.Japanese:		return "JA";
		case 			SystemLanguage.Korean:			return "KO";
		case 			SystemLanguage.Latvian:			return "LA";
		case 			SystemLanguage.Lithuanian:		return "LT";
		case 			SystemLanguage.Norwegian:		return "NO";
		case 			SystemLanguage.Polish:			return "PL"; 
		case 			SystemLanguage.Portuguese:		return "PT";
		case 			SystemLanguage.Romanian:		return "RO";
		case 			SystemLanguage.Russian:			return "RU";
		case 			SystemLanguage.SerboCroatian:	return "SH";
		case 			SystemLanguage.Slovak:			return "SK";
		case 			SystemLanguage.Slovenian:		return "SL";
		case 			SystemLanguage.Spanish:			return "ES";
		case 			SystemLanguage.Swedish:			return "SW";
		case 			SystemLanguage.Thai:			return "TH";
		case 			SystemLanguage.Turkish:			return "TR";
		case 			SystemLanguage.Ukrainian:		return "UK";
		case 			SystemLanguage.Vietnamese:		return "VI";
		case 			SystemLanguage.Unknown:			return "Unassigend";
			
		default:										return "Unassigend";	
		}

	}

	/// <summary>
	/// The ellipsis is added on top of the kept characters, so "hello world" with 5 gives
	/// "hello..." of length 8; a null string throws.
	/// </summary>
	public static string GetTruncatedString(string sourceString, int numberOfChars) {
		return (sourceString.Length > numberOfChars)? sourceString.Substring(0, numberOfChars)+"...": sourceString;
	}

	/// <summary>
	/// Every branch except int converts and returns early; int falls through to the final unbox.
	/// Any other type is logged and then that unbox throws InvalidCastException, and a non-numeric
	/// string throws from Int32.Parse.
	/// </summary>
	public static int SafeIntCast(object value)
	{
		if (value == null) {
			return 0;
		} else if (value.GetType() == typeof(System.Int64)) {
			return (int)(System.Int64)value;
		} else if (value.GetType () == typeof(double)) {
			return (int)(double)value;
		} else if (value.GetType() == typeof(float)) {
			// Floats are floored but doubles are truncated by the cast, so -1.5f gives -2 while
			// -1.5 as a double gives -1.
			return Mathf.FloorToInt((float)value);
		} else if (value.GetType() == typeof(string)) {
			return System.Int32.Parse((string)value);
		} else if (value.GetType() == typeof(bool)) {
			return (bool)value?1:0;
		} else if (value.GetType() != typeof(int)) {
			Debug.LogError("SafeIntCast->Type: "+value.GetType()+" not defined! "+value );
		}

		return (int)value;
	}
	
	/// <summary>
	/// Same scheme as SafeIntCast with float as the pass-through type; strings are parsed with the
	/// current culture, and a bool is logged and then fails the final unbox.
	/// </summary>
	public static float SafeFloatCast(object value)
	{
		if (value == null) {
			return 0;
		} else if (value.GetType() == typeof(System.Int64)) {
			return (System.Int64)value;
		} else if (value.GetType () == typeof(double)) {
			return (float)(double)value;
		} else if (value.GetType () == typeof(int)) {
			return (int)value;
		} else if (value.GetType() == typeof(string)) {
			return System.Single.Parse((string)value);
		} else if (value.GetType() != typeof(float)){
			Debug.LogError("SafeFloatCast->Type: "+value.GetType()+" not defined! "+value );
		}

		return (float)value;
	}

	/// <summary>
	/// Doubles are truncated toward zero, e.g. 2.9 gives 2; any type not listed is logged and then
	/// fails the final unbox.
	/// </summary>
	public static long SafeLongCast(object value)
	{
		if (value == null) {
			return 0;
		} else if (value.GetType() == typeof(System.Int64)) {
			return (System.Int64)value;
		} else if (value.GetType () == typeof(double)) {
			return (System.Int64)(double)value;
		} else if (value.GetType () == typeof(int)) {
			return (int)value;
		} else if (value.GetType() == typeof(string)) {
			return System.Int64.Parse((string)value);
		} else if (value.GetType() != typeof(System.Int64)){
			Debug.LogError("SafeLongCast->Type: "+value.GetType()+" not defined! "+value );
		}
		
		return (System.Int64)value;
	}

	/// <summary>
	/// Numbers are turned into text through float, so a double 2.5 gives "2.5"; null stays null,
	/// and a non-string type of another kind is logged before the cast throws.
	/// </summary>
	public static string SafeStringCast(object value)
	{
		if (value == null) {
			return null;
		} else if (value.GetType() == typeof(System.Int64)) {
			return ""+(float)(System.Int64)value;
		} else if (value.GetType () == typeof(double)) {
			return ""+(float)(double)value;
		} else if (value.GetType () == typeof(int)) {
			return ""+(float)(int)value;
		} else if (value.GetType() != typeof(string)){
			Debug.LogError("SafeStringCast->Type: "+value.GetType()+" not defined! "+value );
		}

		return (string)value;
	}
	
	public static string GetLocalizedString(string sourceString)
	{
		return WindowManager.GetLocalizedPlaceholderExchangedString(sourceString, null);
	}
	
	public static string GetLocalizedPlaceholderExchangedString(string sourceString, Hashtable placeholders)
	{
		return WindowManager.GetLocalizedPlaceholderExchangedString(sourceString, placeholders);
	}
	
	/// <summary>
	/// Builds the profile picture URL by inserting the id between a fixed prefix and suffix.
	/// </summary>
	public static string GetFacebookPictureURL(string fbId) {
		return "http://graph.facebook.com/"+fbId+"/picture";
	}

	/// <summary>
	/// Lays out rarity copies of baseSprite side by side, centered on its position: with rarity 3,
	/// width 2 and base x 0, the start is 0 - 2*2*0.5 = -2 and copies land at -2, 0 and 2.
	/// </summary>
	public static void CreateRankingCentered(tk2dSprite baseSprite, int rarity, bool clear=false)
	{
		// The template is switched on before cloning so the copies come out active, then switched
		// off again at the end so only the copies show.
		baseSprite.gameObject.SetActive(true);

		// With clear, every other tk2dSprite under the parent is destroyed at once, removing the
		// copies of an earlier call before new ones are made.
		if (clear) {
			tk2dSprite[] cSprites = baseSprite.transform.parent.GetComponentsInChildren<tk2dSprite>();
			foreach (tk2dSprite cSprite in cSprites) {
				if (cSprite != baseSprite) {
					GameObject.DestroyImmediate(cSprite.gameObject);
				}
			}
		}
		
		float width = baseSprite.GetBounds().size.x;
		
		float orgX = baseSprite.transform.localPosition.x - (rarity-1)*width*0.5f;
		float posX = orgX;
		for (int i=0; i<rarity; i++) {
			GameObject newObj = GameObject.Instantiate(baseSprite.gameObject) as GameObject;
			newObj.transform.parent = baseSprite.transform.parent;
			
			newObj.transform.localPosition = new Vector3(posX, baseSprite.transform.localPosition.y, baseSprite.transform.localPosition.z);
			newObj.transform.localScale = baseSprite.gameObject.transform.localScale;
			posX += width;
		}
		
		baseSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Stacks rarity copies upward from the base position, each one sprite height above the last;
	/// unlike the centered version, copies get scale one instead of the base sprite's scale.
	/// </summary>
	public static void CreateRankingUpwards(tk2dSprite baseSprite, int rarity, bool clear=false)
	{
		baseSprite.gameObject.SetActive(true);
		
		if (clear) {
			tk2dSprite[] cSprites = baseSprite.transform.parent.GetComponentsInChildren<tk2dSprite>();
			foreach (tk2dSprite cSprite in cSprites) {
				if (cSprite != baseSprite) {
					GameObject.DestroyImmediate(cSprite.gameObject);
				}
			}
		}
		
		Vector3 posV = baseSprite.transform.localPosition;
		for (int i=0; i<rarity; i++) {
			tk2dSprite newSprite = GameObject.Instantiate(baseSprite) as tk2dSprite;
			newSprite.transform.parent = baseSprite.transform.parent;
	
			newSprite.transform.localScale = Vector3.one;
			newSprite.transform.localPosition = posV;
			posV += new Vector3(0.0f, baseSprite.GetBounds().size.y, 0.0f);
		}
		
		baseSprite.gameObject.SetActive(false);
	}
	
	//returns the name of the sprite for the buff
	public static string GetPPUBuffSpriteName(PPUType ppu)
	{
		// PPU types not listed return null.
		switch (ppu) {
			case PPUType.StartDash:		return "StartDash_buff";
			case PPUType.Shield:		return "Schild_buff";
			case PPUType.Relay:			return "Relay_buff";
			case PPUType.FinalDash:		return "FinalDash_buff";
		}
		return null;
	}

	public static GameObject GetSpriteObjectFromTexture(Texture2D texture)
	{
		// The sprite's anchor is the texture's lower-left corner; the centered variant below uses
		// the same size settings but puts the anchor at the middle of the texture.
		return 	tk2dBaseSprite.CreateFromTexture<tk2dSprite>(texture, tk2dSpriteCollectionSize.Explicit(10.0f, 640.0f), new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.0f, 0.0f)).gameObject;
	}

	public static GameObject GetSpriteObjectFromTextureCentered(Texture2D texture)
	{
		return 	tk2dBaseSprite.CreateFromTexture<tk2dSprite>(texture, tk2dSpriteCollectionSize.Explicit(10.0f, 640.0f), new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(texture.width*0.5f, texture.height*0.5f)).gameObject;
	}

	public static void SetSpriteSignalIcon(tk2dSprite sprite, SpriteSignalIconType signalType) {
		// Any signal type not listed falls back to the default icon.
		switch (signalType) {
		case SpriteSignalIconType.arrowUp:
			sprite.SetSprite("signal_04");
			break;
		case SpriteSignalIconType.change:
			sprite.SetSprite("signal_03");
			break;
		case SpriteSignalIconType.info:
			sprite.SetSprite("signal_05");
			break;
		case SpriteSignalIconType.plus:
			sprite.SetSprite("signal_02");
			break;
		default:
			sprite.SetSprite("signal_01");
			break;
		}
	}

	/// <summary>
	/// A negative level means the player's current level is looked up. The suffix is level/5 capped
	/// at 3, so level 7 adds "1" and level 23 adds "3"; level/5 is integer division, so the floor
	/// call changes nothing.
	/// </summary>
	public static string GetCharacterPreviewSpriteName(string shortcode, int level = -1) {
		if (level < 0) {
			level = SWUserData.shared.GetCharacterLevel(shortcode);
		}

		Hashtable charData = SWVStoreData.shared.GetCharacterData(shortcode);
		string spriteBaseName = (string)charData["prvname"];
		spriteBaseName += Mathf.Min(3, Mathf.FloorToInt(level/5));

		return spriteBaseName;
	}

	public static string GetMountPreviewSpriteName(string shortcode, int level = -1) {
		if (level < 0) {
			level = SWUserData.shared.GetMountLevel(shortcode);
		}

		// Same naming rule as the character version, reading the mount level and mount data
		// instead.
		Hashtable mountData = SWVStoreData.shared.GetMountData(shortcode);
		string spriteBaseName = (string)mountData["prvname"];
		spriteBaseName += Mathf.Min(3, Mathf.FloorToInt(level/5));
		
		return spriteBaseName;
	}

	public static DateTime DateFromUnixTime(long unixTime) {
		// Values above ten digits are taken as milliseconds and divided down, so 1,500,000,000,000
		// becomes 1,500,000,000 seconds; the result is in UTC.
		if (unixTime > 9999999999) {
			unixTime /= (long)1000;
		}

		return new DateTime(1970,1,1,0,0,0, DateTimeKind.Utc).AddSeconds(unixTime);
	}

	/// <summary>
	/// Polls a fixed ping target in a loop on the calling thread until it reports done or timeout
	/// seconds of real time pass, returning true or false accordingly; the loop does not yield, so
	/// the caller is held for up to timeout seconds.
	/// </summary>
	public static bool HasInternetConnection(float timeout = 5) {
		float startTimestamp = Time.realtimeSinceStartup;
		Ping ping = new Ping("8.8.8.8");
		while (!ping.isDone) {
			if (Time.realtimeSinceStartup > startTimestamp + timeout) {
                SWDebug.Log("GameSparks by the way is available:" + GS.Available);
                SWDebug.Log("... no connection! "+(Time.realtimeSinceStartup - startTimestamp));
                return false;
			}
		}

        SWDebug.Log("GameSparks by the way is available:" + GS.Available);
        return true;
	}

	/// <summary>
	/// Pauses every tween that Go.tweensWithTarget returns for the object; ResumeAllTweensForObject
	/// plays the same set again.
	/// </summary>
	public static void PauseAllTweensForObject(object obj) {
		List<GoTween> tweens = Go.tweensWithTarget(obj);
		foreach (GoTween tween in tweens) {
			tween.pause();
		}
	}

	public static void ResumeAllTweensForObject(object obj) {
		List<GoTween> tweens = Go.tweensWithTarget(obj);
		foreach (GoTween tween in tweens) {
			tween.play();
		}
	}
	
	public static bool is4xRetina {
		get {
			return false;
		}
	}
	
	/// <summary>
	/// Measured once from the first tk2dCamera found in the scene and cached in _unitPerPixel.
	/// Example: a screen extents width of 10 doubles to 20 units; over a 640-pixel target width
	/// that is 0.03125 units per pixel.
	/// </summary>
	public static Vector2 unitPerPixel {
		get {
			if (_unitPerPixel==null) 
			{
				tk2dCamera camera = UnityEngine.Object.FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
				float width = camera.ScreenExtents.width * 2f;
				float height = camera.ScreenExtents.height * 2f;
				if (is4xRetina) {
					_unitPerPixel = new Vector2(width / (camera.TargetResolution.x * 0.5f), height / (camera.TargetResolution.y * 0.5f));
				} else {
					_unitPerPixel = new Vector2(width / camera.TargetResolution.x, height / camera.TargetResolution.y);
				}
			}
			
			return _unitPerPixel.Value;
		}
	}

	/// <summary>
	/// Divides a reference resolution by the camera's target resolution per axis, so 1280 against a
	/// 640 target gives 2; the camera is searched for on every call.
	/// </summary>
	public static Vector2 GeRatioForTargetResolution(float widthCompareResolution, float heightCompareResolution) {
		tk2dCamera camera = UnityEngine.Object.FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
		
		return new Vector2(widthCompareResolution / camera.TargetResolution.x, heightCompareResolution  / camera.TargetResolution.y);
	}
	
	/// <summary>
	/// Converts a size in pixels to world units with the cached ratio, so it needs a tk2dCamera in
	/// the scene on first use.
	/// </summary>
	public static Vector2 GetSizeForPixelSize(Vector2 pixelsize) {
		return new Vector2(unitPerPixel.x*pixelsize.x, unitPerPixel.y*pixelsize.y);
	}
	
	/// <summary>
	/// Sign patterns for the eight corners of a box, used to turn a Bounds center and extents into
	/// its corner points.
	/// </summary>
	static readonly Vector3[]	boxExtents = {
		new Vector3(-1.0f, -1.0f, -1.0f),
		new Vector3( 1.0f, -1.0f, -1.0f),
		new Vector3(-1.0f,  1.0f, -1.0f),
		new Vector3( 1.0f,  1.0f, -1.0f),
		new Vector3(-1.0f, -1.0f,  1.0f),
		new Vector3( 1.0f, -1.0f,  1.0f),
		new Vector3(-1.0f,  1.0f,  1.0f),
		new Vector3( 1.0f,  1.0f,  1.0f)
	};

	/// <summary>
	/// Grows minMax[0] and minMax[1] to cover the mesh bounds of t and its descendants, expressed
	/// in the root's local space by transforming all eight corners. An ignored transform skips its
	/// whole subtree, and unless includeAllChildren is set, a child with its own Collider is
	/// skipped with everything below it.
	/// </summary>
	static void	GetRendererBoundsInChildren(Matrix4x4 rootWorldToLocal, Vector3[] minMax, System.Collections.Generic.HashSet<Transform> ignoreItems, Transform t, bool includeAllChildren)
	{
		if (!ignoreItems.Contains(t))
		{
			MeshFilter	meshFilter = t.GetComponent<MeshFilter>();
			if (meshFilter != null && meshFilter.sharedMesh != null)
			{
				Bounds	localBounds = meshFilter.sharedMesh.bounds;
				Matrix4x4	childToParent = rootWorldToLocal * t.localToWorldMatrix;
				for (int i = 0; i < 8; ++i)
				{
					Vector3	thisExtent = localBounds.center + Vector3.Scale(localBounds.extents, boxExtents[i]);
					Vector3	thisExtentInChildSpace = childToParent.MultiplyPoint(thisExtent);
					minMax[0] = Vector3.Min(minMax[0], thisExtentInChildSpace);
					minMax[1] = Vector3.Max(minMax[1], thisExtentInChildSpace);
				}
			}

			for (int i = 0; i < t.childCount; ++i)
			{
				Transform child = t.GetChild(i);
				if (!includeAllChildren && child.GetComponent<Collider>() != null)
					continue;

				GetRendererBoundsInChildren(rootWorldToLocal, minMax, ignoreItems, child, includeAllChildren);
			}
		}
	}

	/// <summary>
	/// minMax starts as {max float, min float}, so the first corner found replaces both; if nothing
	/// was found both stay untouched and a zero-size Bounds at the origin is returned.
	/// </summary>
	static Bounds	GetRendererBoundsInChildren(Transform root, System.Collections.Generic.HashSet<Transform> ignoreItems, Transform transform, bool includeAllChildren)
	{
		var	vectorMin = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		var	vectorMax = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

		Vector3[]	minMax = { vectorMax, vectorMin };
		GetRendererBoundsInChildren(root.worldToLocalMatrix, minMax, ignoreItems, transform, includeAllChildren);

		Bounds	result = new Bounds();
		if (minMax[0] != vectorMax && minMax[1] != vectorMin)
			result.SetMinMax(minMax[0], minMax[1]);

		return result;
	}

	/// <summary>
	/// Resizes the item's collider to cover the meshes under it plus those under each transform in
	/// editorExtraBounds, all in the item's local space, leaving out editorIgnoreBounds and
	/// children that carry their own collider.
	/// </summary>
	public static void FixColliderBounds(tk2dUIItem item)
	{
		var	ignoreTransforms = new System.Collections.Generic.HashSet<Transform>(item.editorIgnoreBounds);
		
		Transform tr = item.transform;
		Collider col = item.GetComponent<Collider>();
		Bounds b = GetRendererBoundsInChildren(tr, ignoreTransforms, tr, false);

		foreach (Transform t in item.editorExtraBounds)
		{
			if (t == null)
				continue;

			var	rendBounds = GetRendererBoundsInChildren(tr, ignoreTransforms, t, false);

			// empty bounds crash encapsulate sometimes
			if (rendBounds.size != Vector3.zero)
				b.Encapsulate(rendBounds);
		}

		BoxCollider bc = col as BoxCollider;
		if (bc != null) {
			// A box collider keeps its own depth and z center, and only x and y follow the meshes.
			b.size = new Vector3(b.size.x, b.size.y, bc.size.z);
			b.center = new Vector3(b.center.x, b.center.y, bc.center.z);
			bc.size = b.size;
			bc.center = b.center;
		}
		
		SphereCollider sc = col as SphereCollider;
		if (sc != null) {
			sc.center = new Vector3(b.center.x, b.center.y, 0);
			// A sphere collider centers at z 0 with half the larger side as radius: bounds 4 by 2
			// give radius 2. A collider of any other type is left unchanged.
			sc.radius = 0.5f*Mathf.Max(b.size.x, b.size.y);
		}
	}

	public static bool NeedsNewFont() {
		// Only Russian is treated as needing the replacement font; GetNewFont returns null for
		// every other language.
		return Lang.selectedLanguage == Lang.LanguageCode.RU;
	}

	public static tk2dFontData GetNewFont() {
		if (Lang.selectedLanguage == Lang.LanguageCode.RU) {
			return WindowManager.current.fontResourceManager.cyrillicFont.data;
		}
		
		return null;
	}

	/// <summary>
	/// Adds 0.1 to the x and y scale relative to the current scale and swings back and forth every
	/// 0.5 seconds, with iterations -1 asking for unbounded repeats; the returned tween is how the
	/// caller can stop it.
	/// </summary>
	public static GoTween TweenScaleHighlight(Transform thisTransform) {
		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.SineInOut;
		config.vector3Prop( "localScale", new Vector3(0.1f, 0.1f, 0f), true );
		config.loopType = GoLoopType.PingPong;
		config.iterations = -1;
		
		return Go.to( thisTransform, 0.5f, config );
	}

	public static GoTween TweenColorHighlight(tk2dSlicedSprite slicedSprite, Color color) {
		// Color is reset to white first so the ping-pong always runs between white and the given
		// color, which is set as an absolute value rather than relative.
		slicedSprite.color = Color.white;

		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.SineInOut;
		config.colorProp( "color", color, false );
		config.loopType = GoLoopType.PingPong; 
		config.iterations = -1;
		
		return Go.to( slicedSprite, 0.5f, config );
	}
}
