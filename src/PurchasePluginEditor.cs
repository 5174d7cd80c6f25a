/*
 * Editor backend that PurchaseManager.Awake picks under UNITY_EDITOR; it answers synchronously and
 * builds products from their ID.
 */
using UnityEngine;

public class PurchasePluginEditor : PurchasePlugin
{
	public PurchasePluginEditor()
		: base()
	{
	}

	public override void Init ()
	{
	}
	
	public override void RefreshPurchaseData()
	{
		// Runs inside Init, so PurchaseManager's initialized action fires before Init returns.
		this.purchaseDataRefreshedDelegate();
	}
	
	public override bool CanPurchase ()
	{
		return true;
	}

	public override void RestorePurchases()
	{
		Logger.Log("Restore Purchases");
	}
	
	public override void PerformPurchase(string purchaseID)
	{
		Debug.Log("PERFORM PURCHASE: " + purchaseID);
		// Completion fires before PerformPurchase returns, so PurchaseManager must add the pending
		// entry before calling this.
		purchaseCompletedDelegate(purchaseID);
	}

	public override PurchaseItem GetProduct(string purchaseID)
	{
		return new PurchaseItem(purchaseID)
		{
			title = purchaseID,
			price = "$0.87",
			description = "Test Purchase Description " + purchaseID
		};
	}
}
