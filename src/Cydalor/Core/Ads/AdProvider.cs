/*
 * Defines the base that AdManager drives: a provider receives init, preload and show calls that
 * carry a request token and reports results back by invoking its public delegate fields with that
 * token. MockAdProvider completes init and preloads immediately and shows each ad as a message
 * with a close button and, for reward ads, a reward button.
 */
using System;
using System.Collections.Generic;
using Cydalor.Core.UI;

namespace Cydalor.Core.Ads {

    public abstract class AdProvider
    {
        public delegate void AdProviderInitComplete(AdProvider provider);
        public delegate void AdProviderInitFailed(AdProvider provider);
        public delegate void AdProviderDisplayedDelegate(string requestToken);
        public delegate void AdProviderUnavailableDelegate(string requestToken);
        public delegate void AdProviderClosedDelegate(string requestToken, bool adRewarded, Dictionary<string, object> rewardParams);
        public delegate void AdRewardReceivedDelegate (string requestToken, Dictionary<string, object> rewardParams);
        public delegate void AdProviderPreloadCompleteDelegate(string preloadRequestToken);
        public delegate void AdPreloadRequestSucceededDelegate(string requestToken);
        public delegate void AdPreloadRequestFailedDelegate(string requestToken);
        public delegate void AdProviderPreloadFailedDelegate(string preloadRequestToken);

        /// <summary>
        /// Each delegate starts as an empty anonymous method, so providers can invoke it without a
        /// null check, even after every subscriber has been removed.
        /// </summary>
        public AdProviderInitComplete initCompleteDelegate = delegate { };
        public AdProviderInitFailed initFailedDelegate = delegate { };
        public AdProviderDisplayedDelegate adDisplayedDelegate = delegate { };
        public AdProviderUnavailableDelegate adUnavailableDelegate = delegate { };
        public AdProviderClosedDelegate adClosedDelegate = delegate { };
        public AdRewardReceivedDelegate adRewardReceievedDelegate = delegate { };
        public AdPreloadRequestSucceededDelegate adPreloadSucceededDelegate = delegate { };
        public AdPreloadRequestFailedDelegate adPreloadFailedDelegate = delegate { };

        /// <summary>
        /// Set by AdManager at registration.
        /// </summary>
        public string ProviderKey;

        public abstract void Init();
        public abstract void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams);
        public abstract void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams);

        /// <summary>
        /// Subclasses override these; the defaults report always available and never preloaded.
        /// </summary>
        public virtual bool IsAvailable()
        {
            return true;
        }

        public virtual bool IsPreloaded(string adType)
        {
            return false;
        }
    }

    public class MockAdProvider : AdProvider
    {
        public override void Init()
        {
            this.initCompleteDelegate(this);
        }

        public override void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams)
        {
            this.adPreloadSucceededDelegate(preloadRequestToken);
        }

        /// <summary>
        /// Raises displayed at once, then waits for the message's buttons. Close reports a close
        /// without reward. Reward first reports the reward, passing the request parameters as the
        /// reward parameters, then a rewarded close.
        /// </summary>
        public override void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams)
        {
            bool willSucceed = true;
            bool isRewardAd = true;
            if (!willSucceed)
            {
                this.adUnavailableDelegate(requestToken);
            }
            else
            {
                this.adDisplayedDelegate(requestToken);

                string closeButton = "OK";
                string extraButton = null;
                if (isRewardAd)
                {
                    closeButton = "Close";
                    extraButton = "Reward";
                }
                // The close event fires from HideMessage's completion callback, once the message
                // is hidden.
                Action clickClose = delegate {
                    MessageMenu.Main.HideMessage(delegate {
                        adClosedDelegate(requestToken, false, null);
                    });
                };
                Action clickExtra = null;
                if (isRewardAd)
                {
                    clickExtra = delegate {
                        adRewardReceievedDelegate(requestToken, adRequestParams);
                        MessageMenu.Main.HideMessage(delegate {
                            adClosedDelegate(requestToken, true, null);
                        });
                    };
                }
                MessageMenu.Main.ShowMessage("Mock Ad Type: '" + string.Format("{0}' [{1}]", adType, this.ProviderKey), 
                    requestToken, 
                    closeButton, 
                    extraButton,
                    clickClose,
                    clickExtra
                );
            }
        }
    }
}
