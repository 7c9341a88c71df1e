/// <summary>
/// Requires a single method that recreates the implementer's path.
/// </summary>
public interface Ferr2D_IPath
{
	void RecreatePath();
}
