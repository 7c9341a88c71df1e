/// <summary>
/// Names three inbox message buttons: claim, read and delete.
/// </summary>
public enum InboxMessageButtonType
{
	Claim,
	Read,
	Delete
}
