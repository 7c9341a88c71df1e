/*
 * Tracks the single active map pop-up in the static currentActivePopUp, set by the factory methods
 * and cleared in OnDestroy, so LockPopUps can reach it. Init stretches the close area's collider
 * over the GUI camera's screen so a tap outside the pop-up closes it. PopUpMapCinema adds a
 * rewarded video offer: Init refreshes it from store data, and it reruns whenever SWGM reports an
 * update to the remaining videos while the pop-up is enabled. Its watch button sends an
 * EVT_GETRVCINEMA request and applies the reply to the account data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopUp : MonoBehaviour
{	
	public static PopUp currentActivePopUp = null;

	/// <summary>
	/// Does nothing when no pop-up is active.
	/// </summary>
	public static void LockPopUps( bool isLock )
	{
		if( currentActivePopUp != null )
		{
			currentActivePopUp.LockPopUp(isLock);
		}
	}
	
	/// <summary>
	/// Locking disables the close X; subclasses override this to lock their own buttons too.
	/// </summary>
	public virtual void LockPopUp( bool isLock )
	{
		if( _closeButtonX != null )
		{
			_closeButtonX.enabled = !isLock;
		}
	}
	
	private void Awake( )
	{
	}
	
	private void Start( )
	{
	}
	
	private void Update( )
	{
	}
	
	public virtual void Init()
	{
		tk2dCamera guiCam = SWGM.shared.guiCamera;
		
		// The collider covers the whole screen extents with a thin depth of 0.02, and its object
		// is centred on the origin while keeping its z.
		BoxCollider col = (BoxCollider)_CloseArea.GetComponent<Collider>();
		col.size = new Vector3(guiCam.ScreenExtents.width, guiCam.ScreenExtents.height, 0.02f);
		_CloseArea.transform.position = new Vector3(0, 0, _CloseArea.transform.position.z);		
	}
	
	public void OnCloseCallback()
	{
		// Taps are ignored while the tutorial locks the interface; after the close attempt the
		// press is reported to the tutorial.
		if( TutorialManager.isLockingInterface == true )
		{
			return;
		}
		
		OnCloseCallback(false);
		TutorialManager.InterfaceButtonPressed( "Map:PopUp:Close" );	
	}

	public void OnCloseCallback(bool forceClose)
	{
		TutorialManager.HandleTutorial("closedPopUp");
		
		// Without forcing, the pop-up is destroyed only when no window is current, so an open
		// window keeps it alive.
		if( forceClose || WindowManager.current.curWindow == null )
		{
			DestroyImmediate( this.gameObject );
		}
	}
	
	public static PopUpMapLocation CreateMapLocationPopUp()
	{
		// Each factory loads its prefab from Resources and records the new pop-up as the active
		// one, replacing any earlier reference.
		GameObject go = Instantiate(Resources.Load("Prefabs/Interface/PopUpMapLocation")) as GameObject;
		PopUpMapLocation popUp = go.GetComponent<PopUpMapLocation>();
		currentActivePopUp = popUp;
		return popUp;
	}
	
	public static PopUpMapCinema CreateMapCinemaPopUp()
	{
		GameObject go = Instantiate(Resources.Load("Prefabs/Interface/PopUpMapCinema")) as GameObject;
		PopUpMapCinema popUp = go.GetComponent<PopUpMapCinema>();
		currentActivePopUp = popUp;
		return popUp;
	}
	
	public tk2dUIItem _CloseArea;
	public tk2dUIItem _NonCloseArea;
	
	public tk2dUIItem _closeButtonX;

	public virtual void OnDestroy()
	{
		// Clearing the static makes LockPopUps a no-op once the pop-up is gone.
		currentActivePopUp = null;
	}
}

public class PopUpMapCinema : PopUp
{
	public tk2dTextMesh textHeadline;
	
	public ScrollTextController scrollerDescription;
	
	public RewardElementController currentReward;
	
	public RewardElementController nextReward;
	
	public tk2dUIItem buttonWatch;
	
	public tk2dTextMesh textDescReward;
	public tk2dTextMesh textNextReward;
	
	/// <summary>
	/// True when there is no rewarded video data; the watch button then closes the pop-up instead.
	/// </summary>
	private bool isOutOfVideos;

	public override void LockPopUp (bool isLock)
	{
		base.LockPopUp (isLock);
		
		// The watch button is touched only while active, matching how Init treats it.
		if( buttonWatch.gameObject.activeSelf )
		{
			buttonWatch.enabled = !isLock;
		}
	}
	
	private void Start ()
	{
		GoTweenConfig config4 = new GoTweenConfig();
		config4.setEaseType(GoEaseType.SineOut);
		// The current reward bobs one unit up from its position and back forever; the tween is
		// killed in OnDestroy.
		Go.to(currentReward.transform, 0.5f, config4.setIterations(-1, GoLoopType.PingPong).vector3Prop("localPosition", new Vector3(0f, 1f, 0f), true));		
		
		scrollerDescription.SetText(SWHelper.GetLocalizedString( "descriptionCinema" ));
		
		textHeadline.text = SWHelper.GetLocalizedString("Smuttle Cinema");
	}
	
	private void OnEnable( )
	{
		// Subscribed only while enabled so Init reruns on updates, and removed in OnDisable so a
		// disabled pop-up gets no calls.
		SWGM.On_UpdateRemainingRewardedVideos += this.Init;
	}
	
	private void OnDisable( )
	{
		SWGM.On_UpdateRemainingRewardedVideos -= this.Init;
	}
	
	private void Update( ) 
	{
	}
	
	public override void Init ()
	{
		base.Init ();
		
		Hashtable htData = SWVStoreData.shared.GetRewardedVideoData();
		
		// Null data means no videos are left, so the reward displays are hidden and a come-back
		// message shows.
		if( htData != null )
		{
			isOutOfVideos = false;
			currentReward.gameObject.SetActive(true);
			nextReward.transform.parent.gameObject.SetActive(true);
			textDescReward.text = SWHelper.GetLocalizedString( "Watch this show and earn:" );
			textNextReward.text = SWHelper.GetLocalizedString( "The next show will earn you:" );
			
			Hashtable htCurrentReward = (Hashtable)htData["reward"];
			if( htCurrentReward != null )
			{
				currentReward.SetReward( htCurrentReward );
			}
			
			Hashtable htNextReward = (Hashtable)htData["nextReward"];
			if( htNextReward != null )
			{
				nextReward.SetReward( htNextReward );
			}
		}
		else
		{
			isOutOfVideos = true;
			textDescReward.text = SWHelper.GetLocalizedString( "No show for now! Come back tomorrow!" );
			currentReward.gameObject.SetActive(false);
			nextReward.transform.parent.gameObject.SetActive(false);
			
			SWDebug.Log("There's no RewardedVideo Data!");
		}
		
		if( buttonWatch.gameObject.activeSelf )
		{	
			string textLabel = htData != null ? SWHelper.GetLocalizedString("WATCH") : SWHelper.GetLocalizedString("Close");
			
			// Old tweens on the button are killed first so repeated Init calls don't stack pulses;
			// the pulse runs only while videos remain.
			Go.killAllTweensWithTarget(buttonWatch.transform);		
			if( htData != null )
			{
				GoTweenConfig config4 = new GoTweenConfig();
				config4.setEaseType(GoEaseType.SineInOut);
				Go.to(buttonWatch.transform, 0.5f, config4.setIterations(-1, GoLoopType.PingPong).vector3Prop("localScale", Vector3.one*1.03f, false));		
			}
			
			buttonWatch.GetComponentInChildren<tk2dTextMesh>().text = textLabel;
		}
	}
	
	private void ButtonWatchPressed()
	{
		// The button is disabled to block repeat requests; the reply re-enables it only when
		// HandleErrorWindow returns false.
		buttonWatch.enabled = false;
		
		if( isOutOfVideos )
		{
			OnCloseCallback();
			return;
		}
		
		GameSparksController gsc = GameSparksController.current;
		
		// The timer starts before the request and is stopped first thing in the reply callback.
		gsc.StartEventTimer("EVT_GETRVCINEMA");
		gsc.SendAsyncEventRequest("EVT_GETRVCINEMA", new Hashtable(), delegate(IDictionary<string, object> obj) 
		{
			gsc.StopTimer();
			
			Hashtable htData = GameSparksController.DictionaryToHashtable(obj);
			gsc.HandleCommonResponse(htData);
			
			WindowManager windowManager = WindowManager.current;
			
			if(!windowManager.HandleErrorWindow(htData))
			{
				buttonWatch.enabled = true;
			}
			else
			{
				// Update user data
				SWUserData.shared.UpdateAccountData(htData);
				
				// Server messages in the reply are shown after the account data is updated.
				windowManager.HandleSWMessagesWindow(htData);	
				
				
				bool isOutOfDailyVideos = false;
				if(htData.ContainsKey("scriptData"))
				{
					Hashtable scriptData = (Hashtable)htData["scriptData"]; 
					if((scriptData != null) && (scriptData.ContainsKey("OutOfDailyVideos")) && (((bool)scriptData["OutOfDailyVideos"]) == true )) 
					{
						isOutOfDailyVideos = true;	
					}
				}
			}
		}, false);
	}

	public override void OnDestroy()
	{
		base.OnDestroy ();
		
		// Both looping tweens are killed so they don't keep driving transforms of a destroyed
		// pop-up.
		Go.killAllTweensWithTarget(currentReward.transform);
		Go.killAllTweensWithTarget(buttonWatch.transform);
	}
}
