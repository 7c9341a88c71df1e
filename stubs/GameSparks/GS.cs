// Stand-in for the GameSparks SDK (GameSparks.Core.GS): connection and sign-in state, driven by
// the server stand-in (GSStandIn).
using System;
using GameSparks.Platforms;

namespace GameSparks.Core
{
	public static class GS
	{
		/// <summary>Raised with true once the stand-in server is reachable (a frame after it starts).</summary>
		public static Action<bool> GameSparksAvailable;

		/// <summary>Raised with the player's userId once a device authentication is answered without error.</summary>
		public static Action<string> GameSparksAuthenticated;

		public static bool Available { get; internal set; }

		public static bool Authenticated { get; internal set; }

		/// <summary>The platform component that started last (set by PlatformBase.Start).</summary>
		public static PlatformBase GSPlatform { get; internal set; }
	}
}
