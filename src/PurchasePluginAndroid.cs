/*
 * Bridges Prime31's GoogleIAB events to the PurchasePlugin delegates. Init subscribes to the
 * events and starts setup; a refresh asked for before setup answers is held in refreshWanted and
 * replayed by BillingSetUp. Refresh and restore both query the inventory of the configured SKUs.
 * The restoring flag decides whether the result only updates product info or also sends each owned
 * product through PurchaseManager.Purchase. PerformPurchase then completes a remembered restored
 * id without asking the store.
 */
using System.Collections.Generic;
using Prime31;

// Google Play billing through Prime31's GoogleIAB. Config: Store.AndroidPublicKey, Store.Skus.
public class PurchasePluginAndroid : PurchasePlugin
{
	string[] skus;
	bool billingSupported;
	string billingError;
	/// <summary>
	/// Set by a refresh that comes before setup has reported; BillingSetUp then runs that refresh
	/// once.
	/// </summary>
	bool refreshWanted;
	bool restoring;
	/// <summary>
	/// The product last sent to purchaseProduct. The failure event carries only an error and a
	/// response code, so failures are reported against this id.
	/// </summary>
	string purchasingID;
	// Owned products being restored: they go through PurchaseManager.Purchase, which fulfils them.
	List<string> restoredIDs = new List<string>();
	Dictionary<string, GoogleSkuInfo> products = new Dictionary<string, GoogleSkuInfo>();

	public override void Init()
	{
		skus = AppConfig.Get<string[]>("Store.Skus", new string[0]);

		GoogleIABManager.billingSupportedEvent += () => BillingSetUp(null);
		GoogleIABManager.billingNotSupportedEvent += BillingSetUp;
		GoogleIABManager.queryInventorySucceededEvent += OnInventory;
		GoogleIABManager.queryInventoryFailedEvent += OnInventoryFailed;
		GoogleIABManager.purchaseSucceededEvent += purchase => purchaseCompletedDelegate(purchase.productId);
		GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;

		GoogleIAB.init(AppConfig.Get<string>("Store.AndroidPublicKey", null));
	}

	void BillingSetUp(string error)
	{
		// A null error means billing is supported. A failed setup keeps its error, so later
		// refreshes report it at once.
		billingSupported = error == null;
		billingError = error;
		if (refreshWanted)
		{
			refreshWanted = false;
			RefreshPurchaseData();
		}
	}

	public override void RefreshPurchaseData()
	{
		if (billingSupported)
		{
			GoogleIAB.queryInventory(skus);
		}
		else if (billingError != null)
		{
			errorRefreshingPurchaseDataDelegate(billingError);
		}
		else
		{
			refreshWanted = true;
		}
	}

	void OnInventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos)
	{
		foreach (GoogleSkuInfo info in skuInfos)
		{
			products[info.productId] = info;
		}

		if (!restoring)
		{
			purchaseDataRefreshedDelegate();
			return;
		}

		restoring = false;
		foreach (GooglePurchase purchase in purchases)
		{
			restoredIDs.Add(purchase.productId);
			PurchaseManager.Main.Purchase(purchase.productId);
		}
		purchaseRestoredDelegate();
	}

	void OnInventoryFailed(string error)
	{
		if (restoring)
		{
			restoring = false;
			purchaseRestoreFailedDelegate(error);
		}
		else
		{
			errorRefreshingPurchaseDataDelegate(error);
		}
	}

	void OnPurchaseFailed(string error, int response)
	{
		// Response 1: the user cancelled.
		if (response == 1)
		{
			purchaseCancelledDelegate(purchasingID);
		}
		else
		{
			purchaseFailedDelegate(purchasingID, error);
		}
	}

	public override bool CanPurchase()
	{
		return billingSupported;
	}

	public override void RestorePurchases()
	{
		restoring = true;
		GoogleIAB.queryInventory(skus);
	}

	public override void PerformPurchase(string purchaseID)
	{
		// Each restored id completes once here without the store; a later purchase of the same id
		// goes to Google.
		if (restoredIDs.Remove(purchaseID))
		{
			purchaseCompletedDelegate(purchaseID);
			return;
		}
		purchasingID = purchaseID;
		GoogleIAB.purchaseProduct(purchaseID);
	}

	public override PurchaseItem GetProduct(string purchaseID)
	{
		GoogleSkuInfo info;
		// Null until an inventory query has listed this product.
		if (!products.TryGetValue(purchaseID, out info))
		{
			return null;
		}
		return new PurchaseItem(purchaseID) { price = info.price, title = info.title, description = info.description };
	}
}
