// Stand-in for the Unity engine (UnityEngine): AudioSource, a plain holder; nothing is heard.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
	}
}
