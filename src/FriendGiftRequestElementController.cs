/*
 * Drives one row of a friend list used by both the gift-request and Facebook-invite windows:
 * checkbox changes go to whichever window owns the row, and while a cooldown runs the checkbox is
 * replaced by a countdown that brings it back when done.
 */
using UnityEngine;
using System.Collections;

public class FriendGiftRequestElementController : MonoBehaviour
{
	[HideInInspector]
	public WindowInviteFacebookFriends inviteWindow;
	[HideInInspector]
	public WindowFriendGiftRequest requestWindow;
	[HideInInspector]
	public Hashtable userData;
	
	public tk2dTextMesh textName;
	public GameObject goImagePlaceHolder;
	public tk2dSprite spriteImage;
	public tk2dSlicedSprite spriteBackground;
	public string linkImage;
	public tk2dUIToggleControl checkbox;
	public string userId;
	
	public GameObject goTimer;
	public tk2dTextMesh textTimer;
	SWTimer timer;
	
	void ToggleCheckbox(){
		// If both windows are set, only requestWindow is told.
		if( requestWindow != null ){
			requestWindow.ListElementToogled(userId, checkbox.IsOn);
		}
		else if( inviteWindow != null ){
			inviteWindow.ListElementToogled(userId, checkbox.IsOn);
		}
	}
	
	public void SetTimer (long remainingTime)
	{
		// Zero or negative means no cooldown: hide the countdown and show the checkbox again.
		if (remainingTime <= 0) {
			goTimer.SetActive(false);
			checkbox.uiItem.gameObject.SetActive(true);
		} else {
			// The timer is built once and reused, so later calls only reset its remaining time;
			// the "TimerFinished" string must match the method below.
			if( timer == null) {
				timer = new SWTimer();
				timer.GOTimerDisplay = goTimer;
				timer.textCounter = textTimer;
				timer.SetCallbackReceiverTimerFinished(gameObject, "TimerFinished", null);
			}
			timer.SetTimer(remainingTime, SWTimerRepresentation.hhmm);
			checkbox.uiItem.gameObject.SetActive(false);
		}
	}
	
	void TimerFinished ()
	{
		// Cleared before being shown again so the row comes back unselected.
		checkbox.IsOn = false;
		checkbox.uiItem.gameObject.SetActive(true);
	}
}
