// Stand-in for the Unibill in-app billing service. Billing always answers unpaid: Initialise
// reports ready, a purchase ends in onPurchaseFailed, a restore succeeds with nothing owned. Only
// a test's own call to OwnForTest may mark an item owned; nothing else here does.
using System;
using System.Collections.Generic;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
	public string Id { get; private set; }
	public string name { get; private set; }
	public string description { get; private set; }
	public PurchasableItem(string id) { Id = id; name = id; description = id; }
}

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseFailed;

	static readonly Dictionary<string, PurchasableItem> _items = new Dictionary<string, PurchasableItem>();
	static readonly Dictionary<string, int> _owned = new Dictionary<string, int>();

	public static void Initialise()
	{
		if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		PurchasableItem item;
		if (!_items.TryGetValue(id, out item)) _items[id] = item = new PurchasableItem(id);
		return item;
	}

	public static void initiatePurchase(PurchasableItem item)
	{
		if (GetPurchaseCount(item) > 0)
		{
			if (onPurchaseComplete != null) onPurchaseComplete(item);
			return;
		}
		if (onPurchaseFailed != null) onPurchaseFailed(item);
	}

	public static void restoreTransactions()
	{
		if (onTransactionsRestored != null) onTransactionsRestored(true);
	}

	public static int GetPurchaseCount(PurchasableItem item) { return item == null ? 0 : GetPurchaseCount(item.Id); }
	public static int GetPurchaseCount(string id) { int n; return _owned.TryGetValue(id, out n) ? n : 0; }

	/// <summary>Test-only: the account owns this item (purchase count 1), so a purchase succeeds and a
	/// restore finds it. No game code, start or setting calls it.</summary>
	public static void OwnForTest(string id) { _owned[id] = 1; }

	/// <summary>Test-only: forgets owned items and listeners.</summary>
	public static void ResetForTest()
	{
		_owned.Clear();
		onBillerReady = null; onTransactionsRestored = null; onPurchaseCancelled = null; onPurchaseComplete = null; onPurchaseFailed = null;
	}
}
