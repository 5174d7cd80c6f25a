// Stands in for Prime31 Google In-App Billing (Android): a store with its catalog; payment is declined unless Tests/ code sets `paid`. Answers come on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
    public class GooglePurchase {
        public string productId;
    }

    public class GoogleSkuInfo {
        public string productId;
        public string title;
        public string price;
        public string description;
    }

    public class GoogleIABManager {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void QueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { queryInventorySucceededEvent?.Invoke(p, s); }
        internal static void QueryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
        internal static void PurchaseSucceeded(GooglePurchase p) { purchaseSucceededEvent?.Invoke(p); }
        internal static void PurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
    }

    public class GoogleIAB {
        // Google Play billing response codes.
        private const int kItemUnavailable = 4, kError = 6;

        // The store's catalog.
        private static readonly List<GoogleSkuInfo> catalog = Catalog();

        // Whether the user's payments go through; only Tests/ code sets it.
        internal static bool paid;
        // Host/test side: the store can't be reached, so inventory queries fail.
        internal static bool unreachable;
        private static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

        private static List<GoogleSkuInfo> Catalog() {
            List<GoogleSkuInfo> items = new List<GoogleSkuInfo> {
                new GoogleSkuInfo { productId = "remove_ads", title = "Remove Ads", price = "$1.99", description = "Removes the ads." }
            };
            for (int n = 1; n <= 15; n++) {
                items.Add(new GoogleSkuInfo { productId = "player_" + n.ToString("D2"), title = "Character " + n, price = "$0.99", description = "Unlocks character " + n + "." });
            }
            return items;
        }

        /// <summary>
        /// The public key is ignored and billing is always reported as supported, whereas the
        /// plugin checks purchase signatures against this key.
        /// </summary>
        public static void init(string publicKey) {
            PluginRunner.After(0f, GoogleIABManager.BillingSupported);
        }

        public static void queryInventory(string[] skus) {
            List<GooglePurchase> purchases = owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
            List<GoogleSkuInfo> infos = catalog.FindAll(i => Array.IndexOf(skus, i.productId) >= 0);
            if (unreachable) PluginRunner.After(0f, () => GoogleIABManager.QueryInventoryFailed("Store unreachable"));
            else PluginRunner.After(0f, () => GoogleIABManager.QueryInventorySucceeded(purchases, infos));
        }

        public static void purchaseProduct(string sku) {
            GoogleSkuInfo item = catalog.Find(i => i.productId == sku);
            if (item == null) {
                PluginRunner.After(0f, () => GoogleIABManager.PurchaseFailed("Item unavailable: " + sku, kItemUnavailable));
                return;
            }
            Debug.Log("[Store] buy " + item.title + " for " + item.price + (paid ? ": paid" : ": payment declined"));
            if (!paid) {
                PluginRunner.After(0f, () => GoogleIABManager.PurchaseFailed("Payment declined", kError));
                return;
            }
            // Buying a sku that is already owned succeeds again and adds a second entry, whereas
            // Google Play refuses an unconsumed item as already owned.
            GooglePurchase purchase = new GooglePurchase { productId = sku };
            owned.Add(purchase);
            PluginRunner.After(0f, () => GoogleIABManager.PurchaseSucceeded(purchase));
        }
    }
}
