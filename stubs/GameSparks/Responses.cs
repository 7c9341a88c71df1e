// Stand-in for the GameSparks SDK (GameSparks.Api.Responses): the answers to the requests; the
// game reads them through JSONData.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class AuthenticationResponse : GSTypedResponse { }

	public class AccountDetailsResponse : GSTypedResponse { }

	public class ListVirtualGoodsResponse : GSTypedResponse { }

	public class ListGameFriendsResponse : GSTypedResponse { }

	public class BuyVirtualGoodsResponse : GSTypedResponse { }

	public class DismissMessageResponse : GSTypedResponse { }

	public class GetDownloadableResponse : GSTypedResponse { }
}
