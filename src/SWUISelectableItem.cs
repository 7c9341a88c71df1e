/*
 * Makes a tk2d UI item act as one tab among its siblings: a click selects it, and selecting it
 * deselects every other SWUISelectableItem found under the same parent. The isSelected setter acts
 * only on a real change. It then swaps the two background sprites and moves the item between
 * origPos and origPos plus offsetDeselected. invertStyle swaps which sprite set marks the selected
 * state.
 */
using UnityEngine;

public class SWUISelectableItem : MonoBehaviour 
{
	public tk2dUIItem			uiItem;
									
	[SerializeField]
	private bool _isSelected;
									
	public tk2dSlicedSprite 		spriteBG1;
	public tk2dSlicedSprite			spriteBG2;	
	
	public TabType					tabType;
	
	public bool						invertStyle;

	public Vector3					offsetDeselected = Vector3.zero;
	/// <summary>
	/// Captured in Awake before any offset is applied; selecting the item restores it.
	/// </summary>
	private Vector3					origPos = Vector3.zero;
	
	public bool						isSelected
	{
		get
		{
			return _isSelected;
		}
		set
		{
			if(value != _isSelected)
			{
				_isSelected = value;
				changeDisplayOnSelection();
			}
		}
	}

	void Awake()
	{
		if(uiItem == null)
		{
			uiItem = GetComponent<tk2dUIItem>();
		}
		if(uiItem == null)
		{
			SWDebug.LogError("No tk2dUIItem found!");
		}
		
		origPos = transform.localPosition;
		// Applies the serialized starting state once, so an item that starts deselected is shifted
		// by offsetDeselected from the start.
		changeDisplayOnSelection();
	}
	
	void OnEnable()
	{
		if (uiItem)
		{
			uiItem.OnClick += ButtonClick;
		}
	}
	
	void OnDisable()
	{
		if (uiItem)
		{
			uiItem.OnClick -= ButtonClick;
		}
	}
	
	void ButtonClick()
	{
		isSelected = true;
	}

	private void changeDisplayOnSelection()
	{
		if(_isSelected)
		{
			if(!invertStyle)
			{
				if(spriteBG1!=null) spriteBG1.SetSprite("background_fill_01");
				// Tab types other than blue and green fall through to the third sprite set.
				if(spriteBG2!=null) spriteBG2.SetSprite(tabType==TabType.blue ? "button_medium_05" : tabType==TabType.green ? "button_medium_01" : "button_medium_08");
			}
			else
			{	
				if(spriteBG1!=null) spriteBG1.SetSprite("background_fill_02");
				if(spriteBG2!=null) spriteBG2.SetSprite(tabType==TabType.blue ? "button_medium_06" : tabType==TabType.green ? "button_medium_03" : "button_medium_09");
			}
			
			transform.localPosition = origPos;
			
			disableOtherSelectableButtons();
		}
		else
		{
			if(!invertStyle)
			{
				if(spriteBG1!=null) spriteBG1.SetSprite("background_fill_02");
				if(spriteBG2!=null) spriteBG2.SetSprite(tabType==TabType.blue ? "button_medium_06" : tabType==TabType.green ? "button_medium_03" : "button_medium_09");
			}
			else
			{	
				if(spriteBG1!=null) spriteBG1.SetSprite("background_fill_01");
				if(spriteBG2!=null) spriteBG2.SetSprite(tabType==TabType.blue ? "button_medium_05" : tabType==TabType.green ? "button_medium_01" : "button_medium_08");
			}
			
			// The move is additive, not absolute. It relies on the setter's change check, so the
			// offset is added once per change from selected to deselected.
			transform.localPosition += offsetDeselected;
		}
	}

	private void disableOtherSelectableButtons()
	{
		if(transform.parent != null)
		{		
			// Searches the parent's whole subtree, this item included, which is skipped below.
			// Items that are already deselected ignore the false value because of the setter's
			// change check.
			SWUISelectableItem[] allScreenButtons = transform.parent.gameObject.GetComponentsInChildren<SWUISelectableItem>();
			foreach(SWUISelectableItem allScreenButtonItem in allScreenButtons)
			{
				if(allScreenButtonItem != this)
				{
					allScreenButtonItem.isSelected = false;
				}
			}
		}
	}

}
