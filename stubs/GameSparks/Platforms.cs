// Stand-in for the GameSparks SDK (GameSparks.Platforms): the platform component that starts the
// connection, and the timer interface.
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Platforms
{
	public interface IGameSparksTimer
	{
	}

	public class PlatformBase : MonoBehaviour
	{
		public int RequestTimeoutSeconds { get; set; }

		public string DeviceOS
		{
			get { return "ANDROID"; }
		}

		void Start()
		{
			GS.GSPlatform = this;
			GSStandIn.Connect();
		}
	}
}
