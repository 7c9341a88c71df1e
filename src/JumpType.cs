/// <summary>
/// Names jump sizes: none at 0, then small and large.
/// </summary>
public enum JumpType
{
	None,
	Small,
	Large
}
