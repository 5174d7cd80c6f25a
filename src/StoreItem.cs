/*
 * Store entry component. On Start it fills whichever text meshes are assigned from
 * PurchaseManager.GetProduct, or leaves placeholders if the product is unavailable. Purchase shows
 * a spinner that each outcome callback hides before forwarding to the public delegates.
 */
using UnityEngine;

public class StoreItem : MonoBehaviour
{
	public string purchaseID;

	public tk2dTextMesh priceText;
	public tk2dTextMesh titleText;
	public tk2dTextMesh subtitleText;
	public tk2dTextMesh descriptionText;

	public PurchaseManager.PurchaseCompletedDelegate onPurchaseCompletedDelegate = delegate{};
	public PurchaseManager.PurchaseCancelledDelegate onPurchaseCancelledDelegate = delegate{};
	public PurchaseManager.PurchaseFailedDelegate onPurchaseFailedDelegate = delegate{};

	private void Start()
	{
		// Placeholders are set first, so a null item leaves them showing.
		var item = PurchaseManager.Main.GetProduct(purchaseID);

		if(priceText != null)
			priceText.text = "--";
		
		if(titleText != null)
			titleText.text = "No Connection!";

		if(subtitleText != null)
			subtitleText.text = "--";

		if(descriptionText != null)
			descriptionText.text = string.Empty;

		if(item != null)
		{
			// Null product fields also keep their placeholder.
			if(priceText != null && item.price != null)
				priceText.text = item.price;
			
			if(titleText != null && item.title != null)
				titleText.text = item.title;
			
			if(subtitleText != null && item.subtitle != null)
				subtitleText.text = item.subtitle;
			
			if(descriptionText != null && item.description != null)
				descriptionText.text = item.description;
		}
	}

	public void Purchase()
	{	
		// With a null ID nothing happens and no spinner is shown.
		if(purchaseID != null)
		{
			Platform.Main.ShowActivitySpinner();
			// Each lambda hides the spinner and then forwards the item, which may be null if the
			// product couldn't be fetched. With the editor plugin, the completed lambda runs
			// before Purchase returns.
			PurchaseManager.Main.Purchase(purchaseID, item => {
				Platform.Main.HideActivitySpinner();
				onPurchaseCompletedDelegate(item);
			}, item => {
				Platform.Main.HideActivitySpinner();
				onPurchaseCancelledDelegate(item);
				}, (item, errorMessage) => {
				Platform.Main.HideActivitySpinner();
				onPurchaseFailedDelegate(item, errorMessage);
			});
        }
	}
}
