// Stands in for Unity Ads (UnityEngine.Advertisements): a video caches a frame after Initialize and, when shown, is printed and ends after a short time.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement {
        private const float kWatchSeconds = 2f, kSkipSeconds = 0.5f;
        private static string gameId;
        private static bool ready;

        // Host/test side: how the next show ends (Failed: no ad ready).
        internal static ShowResult NextResult = ShowResult.Finished;

        public static bool isSupported { get { return true; } }

        public static void Initialize(string appId) {
            gameId = appId;
            PluginRunner.After(0f, () => ready = true);
        }

        public static void Show(string zoneId, ShowOptions options) {
            ShowResult result = ready ? NextResult : ShowResult.Failed;
            NextResult = ShowResult.Finished;
            if (result == ShowResult.Failed) {
                PluginRunner.After(0f, () => options.resultCallback?.Invoke(ShowResult.Failed));
                return;
            }
            ready = false;
            Debug.Log("[Ad] Unity Ads video shown (" + gameId + "/" + zoneId + ")");
            PluginRunner.After(result == ShowResult.Skipped ? kSkipSeconds : kWatchSeconds, () => {
                Debug.Log("[Ad] Unity Ads video " + (result == ShowResult.Skipped ? "skipped" : "finished"));
                options.resultCallback?.Invoke(result);
                Initialize(gameId);
            });
        }
    }
}
