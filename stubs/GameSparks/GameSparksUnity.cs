// Stand-in for the GameSparks SDK (GameSparksUnity, GameSparksSettings): the component that adds
// the platform, which connects to the server stand-in.
using GameSparks.Platforms;
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
	void Start()
	{
		if (GetComponent<PlatformBase>() == null)
		{
			gameObject.AddComponent<PlatformBase>();
		}
	}
}

public class GameSparksSettings
{
	/// <summary>False: the stand-in is the live server, not the preview one.</summary>
	public static bool PreviewBuild;
}
