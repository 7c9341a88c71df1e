/// <summary>
/// Has the same two members, in the same order, as SWFacebookRequestType.
/// </summary>
public enum SWFriendGiftRequestType
{
	sendGiftBoxes,
	sendHeartRequest
}
