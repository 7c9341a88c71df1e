/// <summary>
/// Names two priorities, Jump at 0 and Kill at 1.
/// </summary>
public enum KillColliderPriority
{
	Jump,
	Kill
}
