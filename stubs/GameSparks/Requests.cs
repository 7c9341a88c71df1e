// Stand-in for the GameSparks SDK (GameSparks.Api.Requests): the requests the game sends, with
// the JSON each one builds.
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Responses;
using UnityEngine;

namespace GameSparks.Api.Requests
{
	public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
	{
		public AccountDetailsRequest() : base(".AccountDetailsRequest") { }
	}

	public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
	{
		public DeviceAuthenticationRequest() : base(".DeviceAuthenticationRequest")
		{
			data["deviceId"] = SystemInfo.deviceUniqueIdentifier;
			// deviceOS is fixed to ANDROID here whatever device the game runs on, whereas the
			// GameSparks SDK reports the platform it is running on.
			data["deviceOS"] = "ANDROID";
		}
	}

	public class ListVirtualGoodsRequest : GSTypedRequest<ListVirtualGoodsRequest, ListVirtualGoodsResponse>
	{
		public ListVirtualGoodsRequest() : base(".ListVirtualGoodsRequest") { }
	}

	public class ListGameFriendsRequest : GSTypedRequest<ListGameFriendsRequest, ListGameFriendsResponse>
	{
		public ListGameFriendsRequest() : base(".ListGameFriendsRequest") { }
	}

	public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodsResponse>
	{
		public BuyVirtualGoodsRequest() : base(".BuyVirtualGoodsRequest") { }

		public BuyVirtualGoodsRequest SetShortCode(string shortCode)
		{
			data["shortCode"] = shortCode;
			return this;
		}

		public BuyVirtualGoodsRequest SetQuantity(int quantity)
		{
			data["quantity"] = quantity;
			return this;
		}

		public BuyVirtualGoodsRequest SetCurrencyType(int currencyType)
		{
			data["currencyType"] = currencyType;
			return this;
		}
	}

	public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodsResponse>
	{
		public GooglePlayBuyGoodsRequest() : base(".GooglePlayBuyGoodsRequest") { }

		public GooglePlayBuyGoodsRequest SetSignature(string signature)
		{
			data["signature"] = signature;
			return this;
		}

		public GooglePlayBuyGoodsRequest SetSignedData(string signedData)
		{
			data["signedData"] = signedData;
			return this;
		}
	}

	public class DismissMessageRequest : GSTypedRequest<DismissMessageRequest, DismissMessageResponse>
	{
		public DismissMessageRequest() : base(".DismissMessageRequest") { }

		public DismissMessageRequest SetMessageId(string messageId)
		{
			data["messageId"] = messageId;
			return this;
		}
	}

	public class GetDownloadableRequest : GSTypedRequest<GetDownloadableRequest, GetDownloadableResponse>
	{
		public GetDownloadableRequest() : base(".GetDownloadableRequest") { }

		public GetDownloadableRequest SetShortCode(string shortCode)
		{
			data["shortCode"] = shortCode;
			return this;
		}
	}

	/// <summary>A request whose JSON the caller builds, "@class" included.</summary>
	public class CustomRequest : GSTypedRequest<CustomRequest, GSTypedResponse>
	{
		public CustomRequest(IDictionary<string, object> data) : base(data) { }
	}
}
