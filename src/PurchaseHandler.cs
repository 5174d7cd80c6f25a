/*
 * Product logic that PurchaseManager picks by a configured handler ID, for fulfilment and per-item
 * data.
 */
using System.Collections.Generic;

public abstract class PurchaseHandler : Cydalor.Core.CoreObject
{
	public abstract void FulfillPurchase(PurchaseItem purchase);

	public abstract Dictionary<string, object> GetPurchaseData(string purchaseID);
}
