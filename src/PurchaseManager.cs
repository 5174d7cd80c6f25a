using UnityEngine;
using System;
using System.Collections.Generic;

public class PendingPurchase
{
	public PurchaseManager.PurchaseCompletedDelegate completedDelegate;
	public PurchaseManager.PurchaseCancelledDelegate cancelledDelegate;
	public PurchaseManager.PurchaseFailedDelegate failedDelegate;
}

public class PurchaseManager : SingletonMonoBehaviour<PurchaseManager>
{
	public System.Action purchaseManagerInitialized = delegate{};
	public System.Action purchaseManagerFailedToInitialize = delegate{};

	private System.Action restoreSuccessAction;
	private System.Action<string> restoreFailedAction;

	PurchasePlugin mPlugin;

	Dictionary<string, PurchaseHandler> registeredHandlers = new Dictionary<string, PurchaseHandler>();
	Dictionary<string, PendingPurchase> pendingPurchases = new Dictionary<string, PendingPurchase>();
	Dictionary<string, PurchaseItem> cachedProducts = new Dictionary<string, PurchaseItem>();
	
	protected void Awake()
	{
		#if !UNITY_EDITOR
		mPlugin = new PurchasePluginAndroid();
		#else
		mPlugin = new PurchasePluginEditor();
		#endif
	}

	private void Update()
	{
		mPlugin.Update();
	}

	protected void OnEnable()
	{
		mPlugin.purchaseDataRefreshedDelegate += OnPurchaseDataRefreshed;
		mPlugin.errorRefreshingPurchaseDataDelegate += OnErrorRefreshingPurchaseData;
		mPlugin.purchaseCompletedDelegate += OnPurchaseCompleted;
		mPlugin.purchaseCancelledDelegate += OnPurchaseCancelled;
		mPlugin.purchaseFailedDelegate += OnPurchaseFailed;
		mPlugin.purchaseRestoredDelegate += OnPurchasesRestoredSuccessfully;
		mPlugin.purchaseRestoreFailedDelegate += OnPurchasesRestoreFailed;
	}
	
	protected void OnDisable()
	{
		mPlugin.purchaseDataRefreshedDelegate -= OnPurchaseDataRefreshed;
		mPlugin.errorRefreshingPurchaseDataDelegate -= OnErrorRefreshingPurchaseData;
		mPlugin.purchaseCompletedDelegate -= OnPurchaseCompleted;
		mPlugin.purchaseCancelledDelegate -= OnPurchaseCancelled;
		mPlugin.purchaseFailedDelegate -= OnPurchaseFailed;
		mPlugin.purchaseRestoredDelegate -= OnPurchasesRestoredSuccessfully;
		mPlugin.purchaseRestoreFailedDelegate -= OnPurchasesRestoreFailed;
	}

	public void Init()
	{
		mPlugin.Init();
		mPlugin.RefreshPurchaseData();
	}

	private void OnPurchaseDataRefreshed()
	{
		cachedProducts.Clear();
		
		purchaseManagerInitialized();
		
		Logger.Log("Purchase Data Successfully Refreshed");
	}
	
	private void OnErrorRefreshingPurchaseData(string errorMessage)
	{
		purchaseManagerFailedToInitialize();
		
		Logger.Log("Error Loading Purchase Data: " + errorMessage);
	}

	public void RestorePurchases(System.Action restoreSuccessDelegate, System.Action<string> restoreFailedDelegate)
	{
		restoreSuccessAction = restoreSuccessDelegate;
		restoreFailedAction = restoreFailedDelegate;

		mPlugin.RestorePurchases();
	}

	private void OnPurchasesRestoredSuccessfully()
	{
		if(restoreSuccessAction != null)
			restoreSuccessAction();
		restoreSuccessAction = null;
		restoreFailedAction = null;
	}

	private void OnPurchasesRestoreFailed(string error)
	{
		if(restoreFailedAction != null)
			restoreFailedAction(error);
		restoreSuccessAction = null;
		restoreFailedAction = null;
	}
	
	public bool CanPurchase()
	{
		return mPlugin.CanPurchase();
	}
	
	public void Purchase(string purchaseID)
	{
		Purchase(purchaseID, null, null, null);
	}
	
	public void Purchase(string purchaseID, PurchaseCompletedDelegate purchaseComplete, PurchaseCancelledDelegate purchaseCancelled, PurchaseFailedDelegate purchaseFailed)
	{
		if(pendingPurchases.ContainsKey(purchaseID))
		{
			throw new System.ArgumentException(string.Format("Purchase currently pending for purchaseID '{0}'", purchaseID));
		}

		Cydalor.Core.Analytics.Analytics.Main.LogEvent("PurchaseInitiated",
			Cydalor.Core.Analytics.Analytics.MakeParams("purchaseID", purchaseID));
		
		var pendingPurchase = new PendingPurchase();
		pendingPurchase.completedDelegate = purchaseComplete;
		pendingPurchase.cancelledDelegate = purchaseCancelled;
		pendingPurchase.failedDelegate = purchaseFailed;
		pendingPurchases[purchaseID] = pendingPurchase;
		
		mPlugin.PerformPurchase(purchaseID);
	}
	
	private void OnPurchaseCompleted(string purchaseID)
	{
		var handler = GetHandlerForPurchaseID(purchaseID);
		
		if(handler == null)
		{
			throw new System.ArgumentException(string.Format("Could not find handler for purchaseID '{0}'", purchaseID));
		}

		Cydalor.Core.Analytics.Analytics.Main.LogEvent("PurchaseCompleted",
		                                              Cydalor.Core.Analytics.Analytics.MakeParams("purchaseID", purchaseID, "PurchasePrice", GetProduct(purchaseID).price));
		
		handler.FulfillPurchase(GetProduct(purchaseID));
		
		if(!pendingPurchases.ContainsKey(purchaseID))
		{
			throw new System.ArgumentException(string.Format("Purchase complete called for purchaseID '{0}' but no purchase was pending.", purchaseID));
		}
		
		var pendingPurchase = pendingPurchases[purchaseID];
		
		var purchaseCompletedDelegate = pendingPurchase.completedDelegate;
		pendingPurchases.Remove(purchaseID);
		
		if(purchaseCompletedDelegate != null)
			purchaseCompletedDelegate(GetProduct(purchaseID));
	}
	
	private void OnPurchaseCancelled(string purchaseID)
	{
		Cydalor.Core.Analytics.Analytics.Main.LogEvent("PurchaseCancelled",
			Cydalor.Core.Analytics.Analytics.MakeParams("purchaseID", purchaseID));
		
		if(pendingPurchases.ContainsKey(purchaseID))
		{
			var pendingPurchase = pendingPurchases[purchaseID];
			
			if(pendingPurchase.cancelledDelegate != null)
				pendingPurchase.cancelledDelegate(GetProduct(purchaseID));
		}
		
		pendingPurchases.Remove(purchaseID);
	}
	
	private void OnPurchaseFailed(string purchaseID, string errorMessage)
	{
		Cydalor.Core.Analytics.Analytics.Main.LogEvent("PurchaseFailed",
			Cydalor.Core.Analytics.Analytics.MakeParams("purchaseID", purchaseID, "error", errorMessage));
		
		if(pendingPurchases.ContainsKey(purchaseID))
		{
			var pendingPurchase = pendingPurchases[purchaseID];
			
			if(pendingPurchase.failedDelegate != null)
				pendingPurchase.failedDelegate(GetProduct(purchaseID), errorMessage);
		}
		
		pendingPurchases.Remove(purchaseID);
	}
	
	public PurchaseItem GetProduct(string purchaseID)
	{
		if(cachedProducts.ContainsKey(purchaseID))
			return cachedProducts[purchaseID];

		var item = mPlugin.GetProduct(purchaseID);

		if(item == null)
			return null;
		
		var handler = GetHandlerForPurchaseID(purchaseID);
		if(handler != null)
			item.purchaseData = handler.GetPurchaseData(purchaseID);

		// Override with config values, falling back to values from plugin
		item.title = AppConfig.Get<string>(string.Format("Store.StoreItems.{0}.Text.Title", purchaseID), item.title);
		item.subtitle = AppConfig.Get<string>(string.Format("Store.StoreItems.{0}.Text.Subtitle", purchaseID), item.subtitle);
		item.description = AppConfig.Get<string>(string.Format("Store.StoreItems.{0}.Text.Description", purchaseID), item.description);
		
		cachedProducts[purchaseID] = item;

		return item;
	}
	
	// Allow a class to handle logic for a specific purchase.
	public void RegisterPurchaseHandler(PurchaseHandler handler, string handlerID)
	{
		registeredHandlers[handlerID] = handler;
	}
	
	public void UnregisterPurchaseHandler(string handlerID)
	{
		registeredHandlers.Remove(handlerID);
	}
	
	private PurchaseHandler GetHandlerForPurchaseID(string purchaseID)
	{
		var handlerID = AppConfig.Get<string>(string.Format("Store.StoreItems.{0}.PurchaseHandler", purchaseID), null);
		
		if(handlerID == null)
		{
			Logger.Log("Purchase item '" + purchaseID + "' does not have a handler configured. Please add it to Config.json");
			return null;
		}
		
		if(!registeredHandlers.ContainsKey(handlerID))
		{
			Logger.Log("Handler ID '" + handlerID + "' is not registered. Please register it by calling RegisterPurchaseHandler");
			return null;
		}
		
		return registeredHandlers[handlerID];
	}
	
	/* Delegates */
	public delegate void PurchaseCompletedDelegate(PurchaseItem purchase);
	public delegate void PurchaseCancelledDelegate(PurchaseItem purchase);
	public delegate void PurchaseFailedDelegate(PurchaseItem purchase, string errorMessage);
}
