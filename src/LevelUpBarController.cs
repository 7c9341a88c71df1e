/*
 * Manages the bar of level-up, change-character, change-mount and change-pet buttons. SetButtons
 * labels each change button and sets its signal icon from the player's owned item counts, then
 * shows and enables the level-up button. While the object is enabled, the character and mount
 * update events rebuild these labels. SetIsRankingsView hides all four buttons, while
 * SetIsStoreView shows them and builds the labels only the first time.
 */
using UnityEngine;

public class LevelUpBarController : MonoBehaviour
{

	public LevelUpButton buttonLevelUpCharacter;

	public tk2dUIItem buttonChangeMount;
	public tk2dSprite signalChangeMount;
	public tk2dUIItem buttonChangeCharacter;
	public tk2dSprite signalChangeCharacter;
	public tk2dUIItem buttonChangePet;
	public tk2dSprite signalChangePet;

	private GameSparksController _gsc;
	/// <summary>
	/// Looked up with FindObjectOfType on first use and then cached; the search repeats for as long
	/// as none is found.
	/// </summary>
	[HideInInspector]
	public GameSparksController gsc
	{
		get
		{
			if(_gsc == null)
				_gsc = FindObjectOfType(typeof(GameSparksController)) as GameSparksController;
			return _gsc;
		}
		
	}

	private WindowManager windowManager;
	void OnEnable()
	{
		// Both events route to ResetLevelUpView, and OnDisable removes the same pairs. Removing a
		// new delegate instance works because delegates compare by target and method.
		SWGM.On_UpdateMountViews += new SWGM.UpdateMountViewsHandler (ResetLevelUpView);
		SWGM.On_UpdateCharacterViews += new SWGM.UpdateCharacterViewsHandler (ResetLevelUpView);
	}

	void OnDisable()
	{
		SWGM.On_UpdateMountViews -= new SWGM.UpdateMountViewsHandler (ResetLevelUpView);
		SWGM.On_UpdateCharacterViews -= new SWGM.UpdateCharacterViewsHandler (ResetLevelUpView);
	}

	void ResetLevelUpView() 
	{
		SetButtons ();
	}

	void UpdateStatsValues()
	{
	}

	void Awake()
	{
		
	}

	void Start () {
		windowManager = WindowManager.current;
	}

	/// <summary>
	/// Set by SetIsStoreView after its first SetButtons call; later refreshes come only through the
	/// update events.
	/// </summary>
	bool _initialized;

	public void SetButtons()
	{
		//change character
		tk2dTextMesh tmChangeChar = buttonChangeCharacter.transform.GetComponentInChildren<tk2dTextMesh> ();
		
		// Characters need more than one owned item to show change, while mounts and pets need only
		// one. For example, one CHAR item shows a plus and the Characters label, but one MOUNT
		// item shows change.
		if( SWUserData.shared.GetVirtualItemCountForItemsStartingWith ("CHAR") > 1)
		{
			SWHelper.SetSpriteSignalIcon(signalChangeCharacter, SpriteSignalIconType.change);
			tmChangeChar.text = SWHelper.GetLocalizedString("change_something");
		}
		else
		{
			SWHelper.SetSpriteSignalIcon(signalChangeCharacter, SpriteSignalIconType.plus);
			tmChangeChar.text = SWHelper.GetLocalizedString("Characters");
		}
		
		//mounts	
		
		tk2dTextMesh tmChangeMount = buttonChangeMount.transform.GetComponentInChildren<tk2dTextMesh> ();
		int mountCount = SWUserData.shared.GetVirtualItemCountForItemsStartingWith ("MOUNT");
		if( mountCount > 0)
		{
			tmChangeMount.text = SWHelper.GetLocalizedString("change_something");
			SWHelper.SetSpriteSignalIcon(signalChangeMount, SpriteSignalIconType.change);
		}
		else
		{
			tmChangeMount.text = SWHelper.GetLocalizedString("Mounts");
			SWHelper.SetSpriteSignalIcon(signalChangeMount, SpriteSignalIconType.plus);
		}
		
		//pets
		tk2dTextMesh tmChangePet = buttonChangePet.transform.GetComponentInChildren<tk2dTextMesh> ();
		if( SWUserData.shared.GetVirtualItemCountForItemsStartingWith ("PET") > 0)
		{
			tmChangePet.text = SWHelper.GetLocalizedString("change_something");
			SWHelper.SetSpriteSignalIcon(signalChangePet, SpriteSignalIconType.change);
		}
		else
		{
			tmChangePet.text =  SWHelper.GetLocalizedString("Pets");
			SWHelper.SetSpriteSignalIcon(signalChangePet, SpriteSignalIconType.plus);
		}

		
		buttonLevelUpCharacter.gameObject.SetActive(true);
		buttonLevelUpCharacter.GetComponent<Collider>().enabled = true;
		buttonLevelUpCharacter.textMain.text = Lang.GetText(SWGM.constants.LocDefault, "LEVEL UP", "LEVEL UP");

	}
	
	public void SetIsRankingsView()
	{
		
		buttonLevelUpCharacter.gameObject.SetActive(false);
		buttonChangeCharacter.gameObject.SetActive(false);
		buttonChangeMount.gameObject.SetActive(false);
		buttonChangePet.gameObject.SetActive(false);
	}

	public void SetIsStoreView()
	{
		buttonLevelUpCharacter.gameObject.SetActive(true);

		buttonChangeCharacter.gameObject.SetActive(true);
		buttonChangeMount.gameObject.SetActive(true);
		buttonChangePet.gameObject.SetActive(true);

		if(_initialized == false)
		{
			SetButtons();
			_initialized = true;
		}
	}

	/// <summary>
	/// windowManager is assigned in Start, so this handler relies on Start having run first.
	/// </summary>
	public void ButtonPressed_LevelUp()
	{	
		// Reports the press to TutorialManager with this button's id before opening the window.
		TutorialManager.InterfaceButtonPressed("StartScene:LevelUpButton");
		WindowLevelUpOverview window = windowManager.CreateLevelUpOverviewWindow(); 
		window.Init();
		windowManager.InsertWindowOnTopOfAllOthers(window);
	}



}
