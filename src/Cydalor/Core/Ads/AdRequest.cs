/*
 * Plain records that AdManager stores for each show or preload request in flight, keyed by token,
 * holding the caller's callbacks until the provider reports back.
 */
using System.Collections.Generic;

namespace Cydalor.Core.Ads {

    public class AdRequest
    {
        public string requestToken;
        public string adType;
        public AdManager.AdDisplayedDelegate adDisplayed;
        public AdManager.AdClosedDelegate adClosed;
        public AdManager.AdUnavailableDelegate adUnavailable;
        public AdManager.AdRewardReceived adRewardReceived;
        public Dictionary<string, object> requestParams;
    }

    public class AdPreloadRequest
    {
        public string preloadRequestToken;
        public AdManager.AdPreloadCompletedDelegate preloadComplete;
        public AdManager.AdPreloadFailedDelegate preloadFailed;
        public Dictionary<string, object> requestParams;
    }
}
