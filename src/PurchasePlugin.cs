/// <summary>
/// Platform store backend driven by PurchaseManager, which calls Init, RefreshPurchaseData,
/// RestorePurchases and PerformPurchase. Results come back through the public delegate fields,
/// which PurchaseManager subscribes to in OnEnable and unsubscribes from in OnDisable.
/// PurchaseManager forwards its own Update to this one each frame.
/// </summary>
public abstract class PurchasePlugin
{
	public virtual void Update()
	{
	}

	/// <summary>
	/// Each field starts as an empty delegate, so a subclass can invoke it without a null check
	/// even when nothing is subscribed.
	/// </summary>
	public RefreshPurchaseDataDelegate purchaseDataRefreshedDelegate = delegate{};
	public RefreshPurchaseDataFailedDelegate errorRefreshingPurchaseDataDelegate = delegate{};

	public PurchasesRestoredDelegate purchaseRestoredDelegate = delegate{};
	public PurchaseRestoreFailedDelegate purchaseRestoreFailedDelegate = delegate{};

	public PurchaseCompletedDelegate purchaseCompletedDelegate = delegate{};
	public PurchaseFailedDelegate purchaseFailedDelegate = delegate{};
	public PurchaseCancelledDelegate purchaseCancelledDelegate = delegate{};
	
	public abstract void Init();
	public abstract void RefreshPurchaseData();
	public abstract bool CanPurchase();
	public abstract void RestorePurchases();
	public abstract void PerformPurchase(string purchaseID);
	
	/// <summary>
	/// A null result makes PurchaseManager.GetProduct return null without caching, so the plugin is
	/// asked again on the next lookup.
	/// </summary>
	public abstract PurchaseItem GetProduct(string purchaseID);
	
	/* Delegates */
	public delegate void RefreshPurchaseDataDelegate();
	public delegate void RefreshPurchaseDataFailedDelegate(string errorMessage);

	public delegate void PurchasesRestoredDelegate();
	public delegate void PurchaseRestoreFailedDelegate(string errorMessage);

	public delegate void PurchaseCompletedDelegate(string purchaseID);
	public delegate void PurchaseFailedDelegate(string purchaseID, string errorMessage);
	public delegate void PurchaseCancelledDelegate(string purchaseID);
}
