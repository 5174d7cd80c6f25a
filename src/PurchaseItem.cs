/*
 * Product record that a plugin creates from its ID; PurchaseManager then sets its purchaseData,
 * overrides its text from config and caches it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchaseItem
{
	public string purchaseID;

	public string price;
	public string title;
	public string subtitle;
	public string description;

	public bool restored;

	public Dictionary<string,object> purchaseData;

	public PurchaseItem(string aPurchaseID)
	{
		purchaseID = aPurchaseID;
	}
}
