// Stand-in for the Unity engine (UnityEngine): AnimationClip, an asset type the scripts declare; nothing is animated.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
	}
}
