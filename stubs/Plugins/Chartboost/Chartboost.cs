// Stands in for the Chartboost SDK: interstitials cache on the next frame and, when shown, are printed and closed by the user after a short time.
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

    public enum CBImpressionError { Internal, NoAdFound }

    // Host/test side: how the next cache or show goes.
    internal enum CBResult { Finished, Skipped, Failed, NotCached }

    public class CBSettings {
        public static CBSettings Instance { get; } = new CBSettings();
        public string androidAppId, androidAppSecret;

        public void SetAndroidAppId(string id) { androidAppId = id; }
        public void SetAndroidAppSecret(string secret) { androidAppSecret = secret; }
    }

    public class Chartboost {
        private const float kWatchSeconds = 2f, kSkipSeconds = 0.5f;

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
            bool fail = NextResult == CBResult.NotCached;
            if (fail) {
                NextResult = CBResult.Finished;
            }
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
            CBResult result = NextResult;
            NextResult = CBResult.Finished;
            PluginRunner.After(0f, () => {
                if (result == CBResult.Failed || !cached.Remove(location)) {
                    didFailToLoadInterstitial?.Invoke(location, result == CBResult.Failed ? CBImpressionError.Internal : CBImpressionError.NoAdFound);
                    return;
                }
                if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location)) {
                    return;
                }
                Debug.Log("[Ad] Chartboost interstitial shown (" + location + ")");
                didDisplayInterstitial?.Invoke(location);
                PluginRunner.After(result == CBResult.Skipped ? kSkipSeconds : kWatchSeconds, () => {
                    Debug.Log("[Ad] Chartboost interstitial closed (" + location + ")");
                    didDismissInterstitial?.Invoke(location);
                    didCloseInterstitial?.Invoke(location);
                });
            });
        }
    }
}
