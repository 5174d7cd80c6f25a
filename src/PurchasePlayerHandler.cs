using System.Collections.Generic;
using Cydalor.Core;

// Fulfils a character purchase: unlocks the character whose ProductId was bought.
public class PurchasePlayerHandler : PurchaseHandler
{
	public override void FulfillPurchase(PurchaseItem purchase)
	{
		UnlockablesService unlockables = GetContext().GetService<UnlockablesService>();
		UnlockablePlayer player = unlockables.GetUnlockablePlayers().Find(p => p.ProductId == purchase.purchaseID);
		unlockables.UnlockPlayer(player.Id);
	}

	public override Dictionary<string, object> GetPurchaseData(string purchaseID)
	{
		return null;
	}
}
