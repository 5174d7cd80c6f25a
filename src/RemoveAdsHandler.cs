using System.Collections.Generic;
using Cydalor.Core;
using Cydalor.Core.Event;

// Fulfils "remove_ads": ads off for good, and the menus hide their remove-ads offers.
public class RemoveAdsHandler : PurchaseHandler
{
	public override void FulfillPurchase(PurchaseItem purchase)
	{
		PlayerConfig.Set<bool>("AdsEnabled", false);
		GetContext().GetEventDispatcher().DispatchEvent(new AdsDisabledEvent());
	}

	public override Dictionary<string, object> GetPurchaseData(string purchaseID)
	{
		return null;
	}
}
