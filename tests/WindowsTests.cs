using System;
using System.IO;
using System.Linq;
using Example;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The start view's windows: what the shop, the inbox, the options, the events and the map do with
// the player's taps, against the answers of the GameSparks server stand-in (12,500 coins, 40
// skulls, a heart from Mina in the inbox, an event to join, 500 coins to claim in the Black
// Forest, a video to watch).
public class WindowsTests : GameTest
{
	// Taps the buy button of the shop entry for that store item.
	static void BuyInShop(string shortCode)
	{
		ShopEntryController entry = UnityEngine.Object.FindObjectsOfType<ShopEntryController>()
			.Single(e => e.gameObject.activeInHierarchy && e.htData != null && (string)e.htData["shortCode"] == shortCode);
		entry.GetComponentsInChildren<tk2dUIItem>().Single(i => i.SendMessageOnClickMethodName == "ButtonPurchasePressed").SimulateClick();
		StandIn.Run(1f);
	}

	[Fact]
	public void BuyingGoldWithTooFewSkullsShowsTheNotEnoughSkullsWindowAndBuysNothing()
	{
		StartAtTheStartView();
		ExampleHost.Tap("ButtonOpenCoinShop");
		StandIn.Run(1f);
		Assert.IsType<WindowShop>(ExampleHost.TopWindow);

		// The chest of gold costs 50 skulls; the player has 40.
		BuyInShop("PACK_GOLD_2");

		WindowConfirm alert = Assert.IsType<WindowConfirm>(ExampleHost.TopWindow);
		Assert.Equal("You don't have enough skulls.", alert.textDescription.text);
		Assert.Equal(0, Sent("BuyVirtualGoodsRequest"));
		Assert.Equal(40, SWUserData.shared.Skulls);
	}

	[Fact]
	public void BuyingSkullsWithMoneyIsDeclinedByTheBillingAndGivesNothing()
	{
		StartAtTheStartView();
		ExampleHost.Tap("ButtonOpenSkullShop");
		StandIn.Run(1f);

		// The 50 skulls are sold for money (through the store's billing), which answers unpaid.
		BuyInShop("PACK_SKULLS_1");

		Assert.IsType<WindowShop>(ExampleHost.TopWindow);
		Assert.False(WindowManager.current.ProgressIndicatorIsShowing());
		Assert.Equal(40, SWUserData.shared.Skulls);
		Assert.Equal(0, Sent("BuyVirtualGoodsRequest") + Sent("GooglePlayBuyGoodsRequest"));
	}

	[Fact]
	public void ClaimingTheHeartInTheInboxShowsTheRewardAndRemovesTheMessage()
	{
		StartAtTheStartView();
		ExampleHost.Tap("RightTopButtons_OpenInboxWindow");
		StandIn.Run(2f);
		MessageElementController row = UnityEngine.Object.FindObjectsOfType<MessageElementController>()
			.Single(m => m.gameObject.activeInHierarchy);
		Assert.Equal("Mina sent you a heart", row.textMessage.text);

		row.buttonClaim.SimulateClick();
		StandIn.Run(2f);

		Assert.IsType<WindowReward>(ExampleHost.TopWindow);
		Assert.Equal(1, Sent("\"eventKey\":\"EVT_CLAIMMSG\""));
		Assert.Equal(6, SWUserData.shared.Hearts);
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<MessageElementController>(), m => m.gameObject.activeInHierarchy);
	}

	[Fact]
	public void JoiningTheEventInTheEventsWindowSendsTheJoinAndShowsJoined()
	{
		StartAtTheStartView();
		ExampleHost.Tap("ButtonOpenMissionOverviewWindow");
		StandIn.Run(1f);
		ExampleHost.Tap("ButtonCallback_OpenActiveEvents");
		StandIn.Run(2f);
		WindowActiveEvents events = Assert.IsType<WindowActiveEvents>(ExampleHost.TopWindow);
		Assert.Equal("Full Moon", events.buttonTab1.GetComponentInChildren<tk2dTextMesh>().text);
		Assert.Equal("Bat Race", events.buttonTab2.GetComponentInChildren<tk2dTextMesh>().text);

		ExampleHost.Tap("ButtonEventPressed");
		StandIn.Run(2f);

		Assert.Equal(1, Sent("\"eventKey\":\"EVT_JOINEVENT\""));
		tk2dUIItem join = events.GetComponentsInChildren<tk2dUIItem>().Single(i => i.name == "buttonJoin");
		Assert.Equal("Joined", join.GetComponentInChildren<tk2dTextMesh>().text);
	}

	// The Full Moon event brings an item to the runs; a join's answer with no events left ends it.
	[Fact]
	public void AnEventsItemEndsWhenAnAnswerHasNoEvents()
	{
		string gameData = File.ReadAllText(Path.Combine(defaultAnswers, "EVT_GETGAMEDATA.json"));
		string answers = AnswersWith("EVT_GETGAMEDATA.json", gameData.Replace("\"img\":\"IMG_EVT_FULLMOON\",", "\"img\":\"IMG_EVT_FULLMOON\",\"eventItem\":{},"));
		File.WriteAllText(Path.Combine(answers, "EVT_JOINEVENT.json"), """{"@class":".LogEventResponse","scriptData":{"activeEvents":[]}}""");
		StartAtTheStartView();
		Assert.NotNull(SWGM.shared.GetActiveEventItemData());

		ExampleHost.Tap("ButtonOpenMissionOverviewWindow");
		StandIn.Run(1f);
		ExampleHost.Tap("ButtonCallback_OpenActiveEvents");
		StandIn.Run(2f);
		ExampleHost.Tap("ButtonEventPressed");
		StandIn.Run(2f);
		Assert.Null(SWGM.shared.GetActiveEventItemData());
	}

	[Fact]
	public void ClaimingAMapLocationSendsTheClaimCreditsTheCoinsAndClosesThePopUp()
	{
		StartAtTheStartView();
		ExampleHost.Tap("ButtonOpenMissionOverviewWindow");
		StandIn.Run(1f);
		ExampleHost.Tap("ButtonCallback_OpenMap");
		StandIn.Run(2f);
		// The second location, the Black Forest.
		ExampleHost.Tap("OnButtonInfoPressed", 2);
		StandIn.Run(1f);
		Assert.Equal("Black Forest", UnityEngine.Object.FindObjectOfType<PopUpMapLocation>().textHeadline.text);

		ExampleHost.Tap("OnButtonClaimPressed");
		StandIn.Run(2f);

		Assert.Equal(1, Sent("\"eventKey\":\"EVT_PROCMAPACTION\""));
		Assert.Equal(13000, SWUserData.shared.Coins);
		Assert.Null(UnityEngine.Object.FindObjectOfType<PopUpMapLocation>());
	}

	[Fact]
	public void WatchingTheRewardedVideoInTheShopPlaysItAndCreditsItsReward()
	{
		StartAtTheStartView();
		ExampleHost.Tap("ButtonOpenCoinShop");
		StandIn.Run(1f);
		ExampleHost.Tap("Tab3Pressed");
		StandIn.Run(1f);
		// The video entry is the extras' entry without a store item.
		BuyInShop(null);
		Assert.IsType<WindowWatchRewardedVideo>(ExampleHost.TopWindow);

		ExampleHost.Tap("ButtonWatchPressed");
		StandIn.Run(2f);

		// The advert of the EVT_GETRVCINEMA answer plays to its end, then its completion event is sent.
		Assert.Equal(1, Sent("\"eventKey\":\"EVT_GETRVCINEMA\""));
		Assert.Equal(1, Sent("\"eventKey\":\"EVT_RVCOMPLETED\""));
		Assert.Equal(12750, SWUserData.shared.Coins);
	}

	// The map's cinema: once a video has played to its end and closed, the watch button asks for
	// the next one.
	[Fact]
	public void AfterAWatchedVideoTheMapCinemasWatchButtonAsksForTheNext()
	{
		StartAtTheStartView();
		ExampleHost.Tap("ButtonOpenMissionOverviewWindow");
		StandIn.Run(1f);
		ExampleHost.Tap("ButtonCallback_OpenMap");
		StandIn.Run(2f);
		ExampleHost.Tap("OnButtonInfoPressed", 3);
		StandIn.Run(1f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopUpMapCinema>());

		ExampleHost.Tap("ButtonWatchPressed");
		StandIn.Run(2f);
		Assert.Equal(1, Sent("\"eventKey\":\"EVT_RVCOMPLETED\""));

		// A second tap asks for the next video.
		ExampleHost.Tap("ButtonWatchPressed");
		StandIn.Run(2f);
		Assert.Equal(2, Sent("\"eventKey\":\"EVT_GETRVCINEMA\""));
	}

	// A server message with an image whose download fails: the window still shows its text and
	// Ok, and the failed image is not cached.
	[Fact]
	public void AMessageWhoseImageFailsToDownloadShowsItsOkAndCachesNoImage()
	{
		string answers = AnswersWith("EVT_CHECKSPECIAL.json", "{\"@class\":\".LogEventResponse\",\"scriptData\":{\"swMessages\":[{\"messageType\":\"confirm\","
			+ "\"title\":\"News\",\"description\":\"A new mount!\",\"data\":{\"scImage\":\"IMG_NEWS\"}}]}}");
		File.WriteAllText(Path.Combine(answers, "GetDownloadableRequest.IMG_NEWS.json"),
			"{\"@class\":\".GetDownloadableResponse\",\"url\":\"http://example.com/news.png\"}");

		StartAtTheStartView();
		StandIn.Run(2f);

		WindowConfirm news = Assert.IsType<WindowConfirm>(ExampleHost.TopWindow);
		Assert.Equal("A new mount!", news.textDescription.text);
		Assert.True(news.buttonConfirm.gameObject.activeInHierarchy);
		Assert.Equal(1, Sent("IMG_NEWS"));
		Assert.Null(ResourcesDownloadManager.GetCachePath("IMG_NEWS"));
	}

	// A mount on sale for both currencies shows the skull price, the one its purchase charges.
	[Fact]
	public void AMountPricedInBothCurrenciesShowsItsSkullPrice()
	{
		// The wolf, which the player has not bought yet, costs 6,000 gold or 80 skulls.
		string goods = File.ReadAllText(Path.Combine(defaultAnswers, "ListVirtualGoodsRequest.json"));
		string account = File.ReadAllText(Path.Combine(defaultAnswers, "AccountDetailsRequest.json"));
		Assert.Contains("\"currency2Cost\":80", goods);
		Assert.Contains(",\"MOUNT02\":{\"level\":1}", account);
		string answers = AnswersWith("ListVirtualGoodsRequest.json", goods.Replace("\"currency2Cost\":80", "\"currency1Cost\":6000,\"currency2Cost\":80"));
		File.WriteAllText(Path.Combine(answers, "AccountDetailsRequest.json"), account.Replace(",\"MOUNT02\":{\"level\":1}", "").Replace("\"MOUNT02\":1,", ""));

		StartAtTheStartView();
		ExampleHost.Tap("ButtonOpenMountsWindow");
		StandIn.Run(1f);

		LiveStockCardController wolf = UnityEngine.Object.FindObjectsOfType<LiveStockCardController>().Single(c => c.shortCode == "MOUNT02");
		Assert.Equal("80 " + SWGM.constants.charSkulls, wolf.textButtonPurchase.text);
	}

	[Fact]
	public void ANameTypedInTheOptionsIsSentAndShown()
	{
		StartAtTheStartView();
		foreach (string method in new[] {"ButtonOpenOptionsWindow", "TabButton2Pressed", "ButtonChangeNickPressed"}) {
			ExampleHost.Tap(method);
			StandIn.Run(1f);
		}
		ExampleHost.Type("Renfield");
		ExampleHost.Tap("ButtonConfirmPressed");
		StandIn.Run(1f);

		Assert.Contains(GSStandIn.SentRequests, r => r.Contains("EVT_CHANGEDISPLAYNAME") && r.Contains("\"name\":\"Renfield\""));
		Assert.Contains("Content2_nickname: Renfield", ExampleHost.Screen());
	}
}
