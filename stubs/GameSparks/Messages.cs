// Stand-in for the GameSparks SDK (GameSparks.Api.Messages): the messages the server pushes. The
// stand-in server pushes those of an answer's "@push" list (see GSStandIn).
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
	public class GSMessage : GSTypedResponse { }

	public static class GSMessageHandler
	{
		public static Action<GSMessage> _AllMessages;
	}
}
