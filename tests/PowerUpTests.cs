using System.IO;
using System.Linq;
using Example;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The store view's power-up store: an extra (the magnet buff, 10 skulls) bought with skulls, and
// its timer from the answer's active buffs, and a timer started again from its own end.
public class PowerUpTests : GameTest
{
	// The store view's Extras tab, and its magnet buff row.
	static BuffElementController OpenExtras()
	{
		ExampleHost.Tap("ButtonGoToStoreView");
		StandIn.Run(1f);
		ExampleHost.Tap("ButtonRider3Touched");
		StandIn.Run(1f);
		return Object.FindObjectsOfType<BuffElementController>().Single(b => b.gameObject.activeInHierarchy);
	}

	[Fact]
	public void BuyingTheBuffWithSkullsTakesThemAndStartsItsTimer()
	{
		StartAtTheStartView();
		Assert.False(OpenExtras().goCounter.activeSelf);

		ExampleHost.Tap("ButtonBuyTouched");
		StandIn.Run(2f);

		// BuyVirtualGoodsRequest.BUFF_MAGNET: 30 skulls left and the buff active for an hour.
		Assert.Equal(1, Sent("\"shortCode\":\"BUFF_MAGNET\""));
		Assert.Equal(30, SWUserData.shared.Skulls);
		BuffElementController buff = Object.FindObjectsOfType<BuffElementController>().Single(b => b.gameObject.activeInHierarchy);
		Assert.True(buff.goCounter.activeSelf);
		Assert.StartsWith("59:5", buff.textCounter.text);
		Assert.False(buff.buttonPurchase.gameObject.activeSelf);
	}

	// A timer's receiver that starts it again when it first ends.
	class Restarter : MonoBehaviour
	{
		public SWTimer timer = new SWTimer();
		public int ends;

		void Ended()
		{
			if (++ends == 1) {
				timer.SetTimer(500);
			}
		}
	}

	// A timer started again from its own end counts down and ends again.
	[Fact]
	public void ATimerStartedAgainWhenItEndsEndsAgain()
	{
		StartGame();
		Restarter restarter = new GameObject("restarter").AddComponent<Restarter>();
		restarter.timer.SetCallbackReceiverTimerFinished(restarter.gameObject, "Ended");
		restarter.timer.SetTimer(500);
		StandIn.Run(2f);
		Assert.Equal(2, restarter.ends);
	}

	[Fact]
	public void TooFewSkullsForTheBuffShowTheAlertAndBuyNothing()
	{
		string account = File.ReadAllText(Path.Combine(defaultAnswers, "AccountDetailsRequest.json"));
		Assert.Contains("\"currency2\":40", account);
		AnswersWith("AccountDetailsRequest.json", account.Replace("\"currency2\":40", "\"currency2\":5"));
		StartAtTheStartView();
		BuffElementController buff = OpenExtras();

		ExampleHost.Tap("ButtonBuyTouched");
		StandIn.Run(1f);

		WindowConfirm alert = Assert.IsType<WindowConfirm>(ExampleHost.TopWindow);
		Assert.Equal("You don't have enough skulls.", alert.textDescription.text);
		Assert.Equal(0, Sent("BuyVirtualGoodsRequest"));
		Assert.Equal(5, SWUserData.shared.Skulls);
		Assert.False(buff.goCounter.activeSelf);
	}
}
