// Stands in for the Chartboost SDK: with the app's Android id and secret set, interstitials cache on the next frame and, when shown,
// are printed and closed by the user after a short time; without them nothing caches.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK {
    public sealed class CBLocation {
        public static readonly CBLocation Default = new CBLocation("Default");
        public static readonly CBLocation Startup = new CBLocation("Startup");
        private readonly string name;

        private CBLocation(string name) { this.name = name; }

        public override string ToString() { return name; }
    }

    public enum CBImpressionError { NoAdFound }

    // Host/test side: whether the next cache fails (a show in between clears it).
    internal enum CBResult { Finished, NotCached }

    public class CBSettings {
        public static CBSettings Instance { get; } = new CBSettings();
        public string androidAppId, androidAppSecret;

        public void SetAndroidAppId(string id) { androidAppId = id; }
        public void SetAndroidAppSecret(string secret) { androidAppSecret = secret; }
    }

    public class Chartboost {
        private const float kWatchSeconds = 2f;

        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;

        internal static CBResult NextResult = CBResult.Finished;
        private static readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();

        public static bool hasInterstitial(CBLocation location) {
            return cached.Contains(location);
        }

        public static void cacheInterstitial(CBLocation location) {
            CBSettings settings = CBSettings.Instance;
            bool fail = NextResult == CBResult.NotCached || settings.androidAppId == null || settings.androidAppSecret == null;
            NextResult = CBResult.Finished;
            PluginRunner.After(0f, () => {
                if (fail) {
                    didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
                } else {
                    cached.Add(location);
                    didCacheInterstitial?.Invoke(location);
                }
            });
        }

        public static void showInterstitial(CBLocation location) {
            NextResult = CBResult.Finished;
            PluginRunner.After(0f, () => {
                if (!cached.Remove(location)) {
                    didFailToLoadInterstitial?.Invoke(location, CBImpressionError.NoAdFound);
                    return;
                }
                if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location)) {
                    return;
                }
                Debug.Log("[Ad] Chartboost interstitial shown (" + location + ")");
                didDisplayInterstitial?.Invoke(location);
                // After a fixed delay the stub ends every impression as a close, firing dismiss
                // and then close. In the real SDK the user ends it, and a click dismisses it
                // without a close.
                PluginRunner.After(kWatchSeconds, () => {
                    Debug.Log("[Ad] Chartboost interstitial closed (" + location + ")");
                    didDismissInterstitial?.Invoke(location);
                    didCloseInterstitial?.Invoke(location);
                });
            });
        }
    }
}
