// Stand-in for the Unibill in-app billing plug-in (Unibiller, PurchasableItem, UnibillState, namespace Unibill): nothing is sold.
// Every purchase answers failed (unpaid); the store has no catalogue here, so no item has a price. Nothing is contacted.
using System;

public enum UnibillState
{
	SUCCESS
}

public class PurchasableItem
{
	public PurchasableItem(string id)
	{
		Id = id;
		name = id;
	}

	public string Id { get; private set; }

	public string name { get; private set; }

	public string localizedPriceString { get; private set; }

	public string receipt { get; internal set; }
}

public static class Unibiller
{
	/// <summary>
	/// Only tests set this: when true, initiatePurchase answers completed with a Google Play style
	/// receipt instead of failed. False by default, and nothing in the game or the host sets it.
	/// </summary>
	public static bool StandInPurchasesSucceed = false;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<Unibill.PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<Unibill.PurchaseFailedEvent> onPurchaseFailed;

	public static PurchasableItem[] AllConsumablePurchasableItems
	{
		get { return new PurchasableItem[0]; }
	}

	public static void Initialise()
	{
		if (onBillerReady != null)
		{
			onBillerReady(UnibillState.SUCCESS);
		}
	}

	public static void initiatePurchase(string purchasableId, string developerPayload)
	{
		PurchasableItem item = new PurchasableItem(purchasableId);
		if (StandInPurchasesSucceed)
		{
			string json = System.Text.Json.JsonSerializer.Serialize(new { productId = purchasableId, purchaseToken = "stand-in" });
			item.receipt = System.Text.Json.JsonSerializer.Serialize(new { json = json, signature = "stand-in" });
			if (onPurchaseCompleteEvent != null)
			{
				onPurchaseCompleteEvent(new Unibill.PurchaseEvent(item));
			}
		}
		else if (onPurchaseFailed != null)
		{
			onPurchaseFailed(new Unibill.PurchaseFailedEvent(item, Unibill.PurchaseFailureReason.PaymentDeclined));
		}
	}
}

namespace Unibill
{
	public enum PurchaseFailureReason
	{
		PaymentDeclined,
		UserCancelled
	}

	public class PurchaseEvent
	{
		public PurchaseEvent(PurchasableItem item)
		{
			PurchasedItem = item;
		}

		public PurchasableItem PurchasedItem { get; private set; }
	}

	public class PurchaseFailedEvent
	{
		public PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason)
		{
			PurchasedItem = item;
			Reason = reason;
		}

		public PurchasableItem PurchasedItem { get; private set; }

		public PurchaseFailureReason Reason { get; private set; }
	}
}

namespace Unibill.Impl
{
	public static class AmazonAppStoreBillingService
	{
		/// <summary>Null: no Amazon user is signed in here.</summary>
		public static string amazonUserId;
	}
}
