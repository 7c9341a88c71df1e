/*
 * A checkbox row for a friend that reports its facebookId and toggle state to whichever owning
 * window is set, and uses requestWindow when both are set.
 */
using UnityEngine;

public class FacebookFriendElementController : MonoBehaviour {

	[HideInInspector]
	public WindowInviteFacebookFriends inviteWindow = null;
	[HideInInspector]
	public WindowFacebookRequest requestWindow = null;
	public tk2dTextMesh textName;
	public GameObject goImagePlaceHolder;
	public tk2dSprite spriteImage;
	public tk2dSlicedSprite spriteBackground;

	public string linkImage = null;

	public tk2dUIToggleControl checkbox;
	public string facebookId = null;

	private void ToggleCheckbox() {
		if(requestWindow != null) {
			requestWindow.ListElementToogled(facebookId, checkbox.IsOn);
		}
		else if(inviteWindow != null) {
			inviteWindow.ListElementToogled(facebookId, checkbox.IsOn);
		}
	}	
}
