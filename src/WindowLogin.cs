/*
 * Runs a Unity window where a player registers or logs in to GameSparks with a name and password,
 * or logs in through Facebook. ButtonContinue validates the inputs for the current mode, then
 * locks the window and sends an authentication or registration request. The async callback unlocks
 * the window and shows an alert on error. On success it saves the credentials, broadcasts a
 * PlayMaker event and pops the window out. The Facebook path hands control to FacebookController,
 * which calls back by method name.
 */
using UnityEngine;
using System.Collections;

public class WindowLogin : Window
{
	
	public tk2dUITextInput tiName;
	public tk2dUITextInput tiPassword;
	public tk2dUITextInput tiReenterPassword;
	
	public tk2dUIItem buttonContinue;
	public tk2dUIItem buttonSwitchRegisterLogin;
	
	/// <summary>
	/// False means registration mode; the switch button's label always names the other mode.
	/// </summary>
	private bool isLogin;
	
	private GameSparksController gsc;
	private FacebookController fbc;
	
	public override void Awake()
	{
		base.Awake();
		isLogin = false;
		
		tk2dTextMesh textMesh = buttonSwitchRegisterLogin.GetComponentInChildren<tk2dTextMesh>();
		// The window starts in registration mode, so the switch button offers "Login".
		textMesh.text = "Login";
		textMesh.Commit();
		
		gsc = FindObjectOfType(typeof(GameSparksController)) as GameSparksController;
		
		if (gsc != null)
		{
			// fbc comes from the controller's own GameObject, so it stays null when no
			// GameSparksController is in the scene.
			fbc = gsc.GetComponent<FacebookController>();
		}
	}

	private void ButtonContinue()
	{
		if (isLogin)
		{
			// Login only requires both fields to be non-empty; it has no length rule.
			if (tiName.Text.Length == 0 || tiPassword.Text.Length == 0)
			{
				WindowAlert alert = windowManager.CreateAlertWindow();
				alert.SetContent("Missing Input", "Please insert a name and a password!");
				windowManager.InsertWindowAsChild(alert);
			}
			else
			{
				GameSparks_Login();
			}
		}
		else
		{
			// Checks run in order and only the first failure alerts. For example, password "abc"
			// with an empty name shows only "Password too short".
			if (tiPassword.Text.Length < 4)
			{
				WindowAlert alert = windowManager.CreateAlertWindow();
				alert.SetContent("Password too short", "Your password should be at least 4 characters long!");
				windowManager.InsertWindowAsChild(alert);
			}
			else if (!tiPassword.Text.Equals(tiReenterPassword.Text))
			{
				WindowAlert alert = windowManager.CreateAlertWindow();
				alert.SetContent("Passwords don't match", "Both passwords should match to continue.");
				windowManager.InsertWindowAsChild(alert);
			}
			else if (tiName.Text.Length == 0)
			{
				WindowAlert alert = windowManager.CreateAlertWindow();
				alert.SetContent("Name is missing", "Please enter a user name.");
				windowManager.InsertWindowAsChild(alert);
			}
			else
			{
				GameSparks_register();
			}
		}
	}
	
	private void ButtonSwitchRegisterLogin()
	{
		tk2dTextMesh textMesh = buttonSwitchRegisterLogin.GetComponentInChildren<tk2dTextMesh>();
		
		isLogin = !isLogin;
		
		// Every field is cleared so text typed for one mode never carries into the other.
		tiReenterPassword.Text = string.Empty;
		tiPassword.Text = string.Empty;
		tiName.Text = string.Empty;
		
		if (isLogin)
		{
			textMesh.text = "Register";
			textMesh.Commit();
			tiReenterPassword.gameObject.SetActive(false);
		}
		else
		{
			textMesh.text = "Login";
			textMesh.Commit();
			tiReenterPassword.gameObject.SetActive(true);

			// Reactivating the input can bring back its focus visuals, so the selected state and
			// cursor are hidden again.
			tiReenterPassword.selectedStateGO.SetActive(false);
			tiReenterPassword.cursor.SetActive(false);
		}
	}
	
	private void ButtonFacebookLogin()
	{
		// The window stays locked until the Facebook callback; only failure unlocks it here.
		Lock();
		
		// This string must match the callback method's name exactly, because the receiver is found
		// by name.
		fbc.SetCallbackReceiver( gameObject, "CallbackFacebookLoginAndGamesparkFacebookAuthentication");
		fbc.LoginWithSubsequentGamesparkFacebookAuth();
	}
	
	private void GameSparks_Login()
	{
		Lock();
		RequestAuthentication();
	}

	private void RequestAuthentication()
	{
		Hashtable json = new Hashtable();
		
		// "@class" tells GameSparks which request type the table describes.
		json.Add("@class", ".AuthenticationRequest");
		json.Add("userName", tiName.Text);
		json.Add("password", tiPassword.Text);
		
		gsc.SendAsyncRequest(json, (obj) => {
			Hashtable responseAsJson;

			responseAsJson = GameSparksController.DictionaryToHashtable(obj);
			
			// On error the window is unlocked so the input can be corrected and sent again.
			if (responseAsJson.Contains("error"))
			{				
				Hashtable error = (Hashtable)responseAsJson["error"];
				// A "DETAILS" value of "UNRECOGNISED" gets an alert, while other details are only
				// logged. A missing DETAILS value goes to the generic error window.
				string detail = (string)error["DETAILS"];
				Unlock();
				
				if (detail != null)
				{			
					if (detail.Equals("UNRECOGNISED"))
					{						
						WindowAlert alert = windowManager.CreateAlertWindow();
						alert.SetContent("Unknown User", "No user with this name or password found!");
						windowManager.InsertWindowAsChild(alert);
					}
					
					SWDebug.Log("Error:" + detail);
				}
				else
				{					
					windowManager.HandleErrorWindow(responseAsJson);
					
				}
			}
			else
			{
				
				// The credentials are read from the fields when the response arrives, not when the
				// request was sent.
				SWGM.shared.saveUserNameAndPassword(tiName.Text, tiPassword.Text);
				PlayMakerFSM.BroadcastEvent("GameSparks: Login Successful");
				
				popOut();
			}
		});	
	}
	
	private void GameSparks_register()
	{
		Lock();		
		RequestRegistration();
	}

	private void RequestRegistration()
	{
		Hashtable json = new Hashtable();
		
		json.Add("@class", ".RegistrationRequest");
		json.Add("userName", tiName.Text);
		json.Add("password", tiPassword.Text);
		// The display name is always the same as the user name.
		json.Add("displayName", tiName.Text);
		
		gsc.SendAsyncRequest(json, (obj) => {
			Hashtable responseAsJson;

			responseAsJson = GameSparksController.DictionaryToHashtable(obj);
			
			if (responseAsJson.Contains("error"))
			{				
				Hashtable error = (Hashtable)responseAsJson["error"];
				// Registration errors are keyed by "USERNAME". Only "TAKEN" shows an alert.
				string detail = (string)error["USERNAME"];
				Unlock();
				
				if (detail != null)
				{			
					if (detail.Equals("TAKEN"))
					{
						WindowAlert alert = windowManager.CreateAlertWindow();
						alert.SetContent("Username exists", "This username already exists!\nPlease choose another one.");
						windowManager.InsertWindowAsChild(alert);
					}
				
					SWDebug.Log("Error:" + detail);
				}
				else
				{					
					windowManager.HandleErrorWindow(responseAsJson);
					
				}
			}
			else
			{
				
				SWGM.shared.saveUserNameAndPassword(tiName.Text, tiPassword.Text);
				PlayMakerFSM.BroadcastEvent("GameSparks: Registration Successful");
				
				popOut();
			}
		});		
	}
	
	// Facebook - Login Callback - Special
	public void CallbackFacebookLoginAndGamesparkFacebookAuthentication(bool wasSucessful)
	{
		if (wasSucessful)
		{
			// Raises the same event as a password login but saves no credentials.
			PlayMakerFSM.BroadcastEvent("GameSparks: Login Successful");
		
			popOut();
		}
		else
			Unlock();
	}
}
