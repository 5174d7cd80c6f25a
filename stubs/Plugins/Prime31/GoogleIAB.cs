// Stands in for Prime31 Google In-App Billing (Android): a store with its catalog; payment is declined unless Tests/ code sets `paid`. Answers come on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
    public class GooglePurchase {
        public string productId;
        public string orderId;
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
        internal static void PurchaseSucceeded(GooglePurchase p) { purchaseSucceededEvent?.Invoke(p); }
        internal static void PurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
    }

    public class GoogleIAB {
        // Google Play billing response codes.
        private const int kItemUnavailable = 4, kError = 6;

        // The store's catalog: product id, title, price, description.
        private static readonly string[][] catalog = {
            new[] { "remove_ads", "Remove Ads", "$1.99", "Removes the ads." },
            new[] { "player_01", "Character 1", "$0.99", "Unlocks character 1." },
            new[] { "player_02", "Character 2", "$0.99", "Unlocks character 2." },
            new[] { "player_03", "Character 3", "$0.99", "Unlocks character 3." },
            new[] { "player_04", "Character 4", "$0.99", "Unlocks character 4." },
            new[] { "player_05", "Character 5", "$0.99", "Unlocks character 5." },
            new[] { "player_06", "Character 6", "$0.99", "Unlocks character 6." },
            new[] { "player_07", "Character 7", "$0.99", "Unlocks character 7." },
            new[] { "player_08", "Character 8", "$0.99", "Unlocks character 8." },
            new[] { "player_09", "Character 9", "$0.99", "Unlocks character 9." },
            new[] { "player_10", "Character 10", "$0.99", "Unlocks character 10." },
            new[] { "player_11", "Character 11", "$0.99", "Unlocks character 11." },
            new[] { "player_12", "Character 12", "$0.99", "Unlocks character 12." },
            new[] { "player_13", "Character 13", "$0.99", "Unlocks character 13." },
            new[] { "player_14", "Character 14", "$0.99", "Unlocks character 14." },
            new[] { "player_15", "Character 15", "$0.99", "Unlocks character 15." },
        };

        // Whether the user's payments go through; only Tests/ code sets it.
        internal static bool paid;
        private static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

        public static void init(string publicKey) {
            PluginRunner.After(0f, GoogleIABManager.BillingSupported);
        }

        public static void queryInventory(string[] skus) {
            List<GooglePurchase> purchases = owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
            List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
            foreach (string[] item in catalog) {
                if (Array.IndexOf(skus, item[0]) >= 0) {
                    infos.Add(new GoogleSkuInfo { productId = item[0], title = item[1], price = item[2], description = item[3] });
                }
            }
            PluginRunner.After(0f, () => GoogleIABManager.QueryInventorySucceeded(purchases, infos));
        }

        public static void purchaseProduct(string sku) {
            string[] item = Array.Find(catalog, i => i[0] == sku);
            if (item == null) {
                PluginRunner.After(0f, () => GoogleIABManager.PurchaseFailed("Item unavailable: " + sku, kItemUnavailable));
                return;
            }
            Debug.Log("[Store] buy " + item[1] + " for " + item[2] + (paid ? ": paid" : ": payment declined"));
            if (!paid) {
                PluginRunner.After(0f, () => GoogleIABManager.PurchaseFailed("Payment declined", kError));
                return;
            }
            GooglePurchase purchase = new GooglePurchase { productId = sku, orderId = "GPA." + (owned.Count + 1) };
            owned.Add(purchase);
            PluginRunner.After(0f, () => GoogleIABManager.PurchaseSucceeded(purchase));
        }
    }
}
