// Stand-in for the Unity engine (UnityEngine): the UnityEngine.UI and UnityEngine.SocialPlatforms namespaces, which
// scripts import (SWUserData, WindowOptions) but take no type from.
namespace UnityEngine.UI
{
}

namespace UnityEngine.SocialPlatforms
{
}
