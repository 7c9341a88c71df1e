using UnityEngine;

/// <summary>
/// Bridges Amazon Device Messaging push registration between the Java plugin and Unity events.
/// </summary>
public class SWAmazonADMPlugin : MonoBehaviour 
{
	// Event Delegates
	public delegate void Registered(string registerId);
	public event Registered On_Registered;
	
	public delegate void Unregistered(string registerId);
	public event Unregistered On_Unregistered;
	
	public delegate void RegistrationError(string error);
	public event RegistrationError On_RegistrationError;
	
	/// <summary>
	/// Name of the Java class that every static call goes through.
	/// </summary>
	private const string CLASS_NAME = "de.prinoro.adm.SWAmazonADMPlugIn";
	private static GameObject instanceInScene = null;
	
	/**
	* Initializes handler
	**/
	public static SWAmazonADMPlugin Initialize()
	{
		// Only the first call creates the handler; later calls return null even though an instance
		// exists.
		if(instanceInScene == null)
		{
			// create game object carrying the push plugin
			instanceInScene = new GameObject("SWAmazonADMPlugIn");
			return instanceInScene.AddComponent<SWAmazonADMPlugin>();
		}
		else
		{
			return null;
		}
	}
		
	// Set object name as handler
	void Awake()
	{
		// The GameObject is named after the type so native code can address its UnitySendMessage
		// callbacks by that name.
		name = GetType().ToString();
		SetCallbackHandlerName(name);
		DontDestroyOnLoad(this);

		// Keeps a single persistent handler; any duplicate destroys itself after registering the
		// same callback name.
		if(FindObjectsOfType(GetType()).Length > 1)
		{
			Destroy(gameObject);
		}
	}
	
	public static bool IsAvailable()
	{
		// On every platform but Android this returns false without touching Java.
		if (Application.platform == RuntimePlatform.Android) 
		{
			using(AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
				return cls.CallStatic<bool>("ADMIsAvailable");
		}				
		return false ;		
	}

	public static void Register()
	{
		if (Application.platform == RuntimePlatform.Android) 
		{	
			using(AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
				cls.CallStatic("Register");			
		}		
	}
	

	/**
	 * Set GameObject to receive messages from Native part of Amazon ADM calls.
	 * @param Name of GameObject
	 */
	private void SetCallbackHandlerName(string callbackHandlerName)
	{
		if (Application.platform == RuntimePlatform.Android) 
		{	
			SWDebug.Log("SetCallbackHandler:"+callbackHandlerName);
			using(AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
				cls.CallStatic("setCallbackHandlerName", callbackHandlerName);
		}
	}

	/// <summary>
	/// Forwards app pause and resume to the native plugin on Android only.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (Application.platform == RuntimePlatform.Android) 
		{
			if(paused)
			{
				using(AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
					cls.CallStatic("onPause");	
			}
			else
			{
				using(AndroidJavaClass cls = new AndroidJavaClass(CLASS_NAME))
					cls.CallStatic("onResume");		
			}	
		}
		   

	}

	#region Callbacks
	
	/**
	 * Callback for successful registration. The registration is handled natively.
	 * @param registeredId - registration ID
	*/
	public void OnRegistered(string registeredId)
	{
		// Events are raised only when someone subscribed; otherwise the callback is dropped.
		if(On_Registered != null)
		{
			On_Registered(registeredId);
		}
	}

	/**
	 * Callback for successful remove of the id. This should only happen when we unregister natively.
	 * @param registeredId - registration ID
	*/
	public void OnUnregistered(string registeredId)
	{
		if(On_Unregistered != null)
		{
			On_Unregistered(registeredId);
		}
	}
	
	/**
	 * Callback for registration error.
	 * @param error - Error message from the service
	*/
	public void OnRegistrationError(string error)
	{
		if(On_RegistrationError != null)
		{
			On_RegistrationError(error);
		}
	}

	#endregion
}
