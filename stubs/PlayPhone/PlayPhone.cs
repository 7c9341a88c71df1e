// Stand-in for the PlayPhone SDK for Unity (namespace PlayPhone: Plugin, Billing, MyPlay): the service is not here.
// Init and the product list answer an error; every purchase answers failed (unpaid). Nothing is contacted.
using System;

namespace PlayPhone
{
	public static class Plugin
	{
		public static event Action OnInit;
		public static event Action<string> OnInitError;
		public static event Action<string> OnInAppProducts;
		public static event Action<string> OnInAppProductsError;
		public static event Action<string> OnLaunchScreen;

		public static void Init()
		{
			if (OnInitError != null)
			{
				OnInitError("stand-in: PlayPhone is not here");
			}
		}

		public static void GetInAppProductsData()
		{
			if (OnInAppProductsError != null)
			{
				OnInAppProductsError("stand-in: PlayPhone is not here");
			}
		}

		public static void IncrementTracking()
		{
		}

		public static void DecrementTracking()
		{
		}

		public static void DoAction(string action)
		{
		}
	}

	public static class Billing
	{
		/// <summary>
		/// Only tests set this: when true, Purchase answers OnSuccess for the billing id instead of
		/// OnError. False by default, and nothing in the game or the host sets it.
		/// </summary>
		public static bool StandInPurchasesSucceed = false;

		public static event Action<PurchaseDetails> OnSuccess;
		public static event Action<string> OnError;
		public static event Action OnCancel;
		public static event Action<PurchaseDetails> OnRestore;

		public static void Purchase(string billingId)
		{
			if (StandInPurchasesSucceed)
			{
				if (OnSuccess != null)
				{
					OnSuccess(new PurchaseDetails(billingId));
				}
			}
			else if (OnError != null)
			{
				OnError("stand-in: unpaid");
			}
		}

		public class PurchaseDetails
		{
			public PurchaseDetails(string id)
			{
				Id = id;
				Name = id;
			}

			public string Id { get; private set; }

			public string Name { get; private set; }
		}
	}

	public static class MyPlay
	{
		public static void SubmitScore(string leaderboardId, int score)
		{
		}
	}
}
