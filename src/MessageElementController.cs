/*
 * Holds one inbox message row: its icon, text and claim button, plus the message's ids, details,
 * sender and data table for whoever handles the claim. Each icon setter swaps the icon to a fixed
 * sprite name, looked up in the sprite's current collection, so those names must exist there.
 */
using System.Collections;
using UnityEngine;

public class MessageElementController : MonoBehaviour
{
	public tk2dSprite spriteIcon;
	public tk2dTextMesh textMessage;
	public tk2dUIItem buttonClaim;
	public tk2dTextMesh textButtonClaim;
	public tk2dSlicedSprite refBackground;

	[HideInInspector]
	public InboxMessageButtonType buttonType;
	[HideInInspector]
	public string messageId;
	[HideInInspector]
	public string messageClassId;
	[HideInInspector]
	public string messageDetails;
	[HideInInspector]
	public string senderUserId;
	[HideInInspector]
	public Hashtable htData;

	void Awake()
	{
	}


	/// <summary>
	/// Every icon setter changes only the sprite and leaves the text and button as they are.
	/// </summary>
	public void SetRoyalPostIcon()
	{
		spriteIcon.SetSprite("koenigPost");
	}

	public void SetFriendsHeartIcon()
	{
		spriteIcon.SetSprite("friendpost");
	}

	public void SetFriendsRequestIcon()
	{
		spriteIcon.SetSprite("friendrequest");
	}

	public void SetGiftBoxIcon()
	{
		spriteIcon.SetSprite("giftboxPost");
	}

	public void SetLuckyBagIcon()
	{
		spriteIcon.SetSprite("luckybagPost");
	}

	public void SetNewHighscoreIcon()
	{
		spriteIcon.SetSprite("highscorePost");
	}

	public void SetHighscoreBeatenByFriendIcon()
	{
		spriteIcon.SetSprite("highscorePostDown");
	}

	public void SetMapIcon()
	{
		spriteIcon.SetSprite("Mappost");
	}

	public void SetContestIcon()
	{
		spriteIcon.SetSprite("ContestNotification");
	}

	public void SetBoastIcon()
	{
		spriteIcon.SetSprite("Prahlen");
	}

	public void SetCalendarIcon()
	{
		spriteIcon.SetSprite("calendarpost");
	}
}
