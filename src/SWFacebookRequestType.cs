/// <summary>
/// Names two Facebook request kinds: sending gift boxes or a heart request.
/// </summary>
public enum SWFacebookRequestType
{
	sendGiftBoxes,
	sendHeartRequest
}
