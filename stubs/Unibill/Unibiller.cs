// Stand-in for the Unibill in-app billing service, which can't be had here. It answers unpaid:
// Initialise reports ready, every purchase fails, nothing was ever bought and restoring
// transactions reports false. Events are raised at once, from the call that causes them.
using System;

public enum UnibillState { SUCCESS }

public class PurchasableItem
{
	public string Id;
	public string name;
}

public class PurchaseEvent
{
	public PurchasableItem PurchasedItem;
}

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<bool> onTransactionsRestored;

	public static void Initialise()
	{
		if (onBillerReady != null)
		{
			onBillerReady(UnibillState.SUCCESS);
		}
	}

	public static void initiatePurchase(string p_purchasableId, string p_developerPayload)
	{
		if (onPurchaseFailed != null)
		{
			onPurchaseFailed(new PurchasableItem { Id = p_purchasableId, name = p_purchasableId });
		}
	}

	public static int GetPurchaseCount(PurchasableItem p_item)
	{
		return 0;
	}

	public static void restoreTransactions()
	{
		if (onTransactionsRestored != null)
		{
			onTransactionsRestored(false);
		}
	}
}
