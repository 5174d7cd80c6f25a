/*
 * Routes ad show and preload requests for named ad types to registered providers and tracks each
 * request in flight by a random token. Providers are registered first. Init then initializes them
 * all and marks the manager ready once every provider has reported success or failure. Each show
 * or preload resolves the type's current provider from app config, stores the request under a
 * fresh GUID token and passes the token on; the provider's events come back carrying it. Caller
 * callbacks are queued and run on the next LateUpdate, and failures or repeated displays rotate a
 * type to its next configured provider.
 */
using System.Collections.Generic;
using System;
using Cydalor.Core.UI;
using UnityEngine;

namespace Cydalor.Core.Ads {

    public class AdManager : SingletonBehaviour<AdManager>
    {
        /// <summary>
        /// Counts of providers that have reported init success or failure; initialization ends when
        /// their sum reaches the provider count.
        /// </summary>
        private int providersSucceeded = 0;
        private int providersFailed = 0;

        /// <summary>
        /// Caller callbacks stored by Init and invoked when the last provider reports.
        /// </summary>
        private AdProviderInitializedDelegate initSucceededCallback;
        private AdProviderInitializeFailedDelegate initFailedCallback;
        /// <summary>
        /// Set only when initialization finishes with at least one provider succeeding; show and
        /// preload refuse requests until then.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Show requests in flight, keyed by GUID token; an entry is removed when its provider
        /// reports unavailable or closed.
        /// </summary>
        private Dictionary<string, AdRequest> mAdRequests = new Dictionary<string, AdRequest>();
        /// <summary>
        /// Preload requests in flight, keyed by token; an entry is removed on preload success or
        /// failure.
        /// </summary>
        private Dictionary<string, AdPreloadRequest> mAdPreloadRequests = new Dictionary<string, AdPreloadRequest>();
        private Dictionary<string, AdProvider> mAdProviders = new Dictionary<string, AdProvider>();
        private List<string> mProviderKeyPriorities = new List<string>();
        /// <summary>
        /// Per ad type, the index of the entry in that type's configured Providers array that
        /// currently serves it; a missing entry means index 0.
        /// </summary>
        private Dictionary<string, int> currentAdProviderIndex = new Dictionary<string, int>();
        /// <summary>
        /// Per ad type, the number of ads closed since the last rotation, compared against the
        /// TimesDisplayed setting.
        /// </summary>
        private Dictionary<string, int> currentAdProviderDisplayCount = new Dictionary<string, int>();
        /// <summary>
        /// Per ad type, unavailable results counted toward Ads.NumFailsBeforeNextProvider.
        /// </summary>
        private Dictionary<string, int> providerFailureCount = new Dictionary<string, int>();
        /// <summary>
        /// Holds caller callbacks raised by provider events until LateUpdate flushes them.
        /// </summary>
        private ActionQueue mActionQueue = new ActionQueue();

        public delegate void AdClosedDelegate(bool rewardReceived, Dictionary<string, object> rewardParams);
        public delegate void AdDisplayedDelegate();
        public delegate void AdPreloadCompletedDelegate();
        public delegate void AdPreloadFailedDelegate();
        public delegate void AdProviderInitializeFailedDelegate();
        public delegate void AdProviderInitializedDelegate();
        public delegate void AdRewardReceived(Dictionary<string, object> rewardParams);
        public delegate void AdUnavailableDelegate();

        public AdManager()
        {

        }

        /// <summary>
        /// The callbacks are stored before subscribing because a provider may report from inside
        /// Init, as MockAdProvider does. With no providers registered, the failure delegate is
        /// called at once.
        /// </summary>
        public void Init(AdProviderInitializedDelegate initSucceededDelegate, AdProviderInitializeFailedDelegate initFailedDelegate)
        {
            Logger.Log("Initializing ad providers");
            initSucceededCallback = initSucceededDelegate;
            initFailedCallback = initFailedDelegate;
            if (mAdProviders.Count <= 0)
            {
                initFailedDelegate();
            }
            else
            {
                foreach (AdProvider provider in mAdProviders.Values)
                {
                    Logger.Log("Initializing provider: " + provider.GetType());
                    provider.initCompleteDelegate += ProviderCompletedInit;
                    provider.initFailedDelegate += ProviderFailedInit;
                    provider.Init();
                }
            }
        }

        /// <summary>
        /// Unsubscribes first, so a provider that reports again is not counted twice. When this
        /// report is the last one outstanding, the manager becomes initialized and the success
        /// callback runs. Example: with three providers where one already failed and one succeeded,
        /// this success brings the sum to 3 and ends init.
        /// </summary>
        private void ProviderCompletedInit(AdProvider provider)
        {
            Logger.Log("Provider initialized successfully: " + provider.GetType());
            provider.initCompleteDelegate -= ProviderCompletedInit;
            provider.initFailedDelegate -= ProviderFailedInit;
            providersSucceeded++;
            if (providersSucceeded + providersFailed >= mAdProviders.Count)
            {
                if (initSucceededCallback != null)
                {
                    this.initialized = true;
                    Logger.Log(string.Format("Finished initializing providers. {0} of {1} succeeded.",
                        providersSucceeded, mAdProviders.Count
                    ));
                    initSucceededCallback();
                }
            }
        }

        /// <summary>
        /// Counts a failed provider in the same way. Once every provider has reported, init
        /// succeeds if any provider succeeded and fails only when all failed; for example, 0 of 2
        /// succeeded calls the failure callback.
        /// </summary>
        private void ProviderFailedInit(AdProvider provider)
        {
            Logger.Log("Provider failed to initialize: " + provider.GetType());
            provider.initCompleteDelegate -= ProviderCompletedInit;
            provider.initFailedDelegate -= ProviderFailedInit;
            providersFailed++;
            if (providersSucceeded + providersFailed >= mAdProviders.Count)
            {
                Logger.Log(string.Format("Finished initializing providers. {0} of {1} succeeded.",
                    providersSucceeded, mAdProviders.Count
                ));
                if (providersSucceeded > 0)
                {
                    if (initSucceededCallback != null)
                    {
                        this.initialized = true;
                        initSucceededCallback();
                    }
                }
                else
                {
                    if (initFailedCallback != null)
                    {
                        initFailedCallback();
                    }
                }
            }
        }

        public bool IsProviderRegistered(string providerKey)
        {
            return mAdProviders.ContainsKey(providerKey);
        }

        /// <summary>
        /// Refuses the provider when ads or this provider are switched off in config (both default
        /// to enabled) or when the key is already taken. Otherwise it sets the provider's key and
        /// subscribes to its ad events. A provider must be registered before Init to be initialized
        /// and counted.
        /// </summary>
        public void RegisterAdProvider(AdProvider provider, string providerKey)
        {
            bool adsEnabled = AppConfig.Get<bool>("Ads.Enabled", true);
            bool thisProviderEnabled = AppConfig.Get<bool>("Ads.Providers." + providerKey + ".Enabled", true);
            if (!adsEnabled || !thisProviderEnabled)
            {
                Logger.Log("Registering provider " + providerKey + " failed because that provider is disabled.");
                return;
            }

            if (IsProviderRegistered(providerKey))
            {
                Logger.Err("Attempted to register more than one ad provider with the same key: " + providerKey);
                return;
            }

            provider.ProviderKey = providerKey;
            mProviderKeyPriorities.Add(providerKey);
            mAdProviders.Add(providerKey, provider);
            provider.adDisplayedDelegate += OnAdDisplayed;
            provider.adUnavailableDelegate += OnAdUnavailable;
            provider.adClosedDelegate += OnAdClosed;
            provider.adRewardReceievedDelegate += OnAdRewardReceived;
            provider.adPreloadSucceededDelegate += OnAdPreloadRequestSucceeded;
            provider.adPreloadFailedDelegate += OnAdPreloadRequestFailed;
        }

        /// <summary>
        /// Reverses registration by detaching the event handlers and forgetting the key.
        /// </summary>
        public void UnregisterAdProvider(string providerKey)
        {
            if (!IsProviderRegistered(providerKey))
            {
                Logger.Warn(string.Format("Attempted to unregister ad provider that was not registered '{0}'", providerKey));
                return;
            }
            
            AdProvider provider = mAdProviders[providerKey];
            provider.adDisplayedDelegate -= OnAdDisplayed;
            provider.adUnavailableDelegate -= OnAdUnavailable;
            provider.adClosedDelegate -= OnAdClosed;
            provider.adRewardReceievedDelegate -= OnAdRewardReceived;
            provider.adPreloadSucceededDelegate -= OnAdPreloadRequestSucceeded;
            provider.adPreloadFailedDelegate -= OnAdPreloadRequestFailed;
            mProviderKeyPriorities.Remove(providerKey);
            mAdProviders.Remove(providerKey);
        }

        /// <summary>
        /// Returns the provider only when it is registered and reports itself available; otherwise
        /// it logs and returns null.
        /// </summary>
        public AdProvider GetAdProvider(string providerKey)
        {
            if (!IsProviderRegistered(providerKey) || mAdProviders.Count <= 0 || !mAdProviders.ContainsKey(providerKey))
            {
                Logger.Log("Ad provider not registered: " + providerKey);
                return null;
            }
            AdProvider provider = mAdProviders[providerKey];
            if (!provider.IsAvailable())
            {
                Logger.Log("Ad provider registered but is unavailable: " + providerKey);
                return null;
            }
            
            return provider;
        }

        /// <summary>
        /// Preload with no callbacks and no extra parameters.
        /// </summary>
        public void PreloadAd(string adType)
        {
            PreloadAd(adType, null, null, null);
        }

        /// <summary>
        /// Fails at once through preloadFailed when the manager is not initialized, when the type's
        /// current provider is not registered, or when that provider is unavailable. Otherwise the
        /// request is recorded under a new GUID token before the provider is called, so a provider
        /// that reports synchronously still finds the token. GetAdProviderConfig throws
        /// KeyNotFoundException if the type has no settings.
        /// </summary>
        public void PreloadAd(string adType, AdPreloadCompletedDelegate preloadComplete, AdPreloadFailedDelegate preloadFailed, Dictionary<string, object> requestParams)
        {
            if (!initialized)
            {
                if (preloadFailed != null)
                {
                    preloadFailed();
                }
                return;
            }

            AdTypeConfig adConfig = GetAdProviderConfig(adType);
            string providerID = adConfig.ProviderId;
            if (providerID == null || !IsProviderRegistered(providerID))
            {
                Logger.Err("Cannot preload ad of type: " + adType + " because that type is not mapped to a registered provider.");
                if (preloadFailed != null)
                {
                    preloadFailed();
                }
                return;
            }
            AdProvider provider = GetAdProvider(providerID);
            if (provider == null)
            {
                Logger.Log("Cannot preload ad on provider " + providerID + " because that provider is not registered.");
                if (preloadFailed != null)
                {
                    preloadFailed();
                }
                return;
            }

            // Adds the device identifier under Uid, in the caller's dictionary or in a new one.
            requestParams = AddDefaultRequestParams(requestParams);
            AdPreloadRequest request = new AdPreloadRequest()
            {
                preloadRequestToken = System.Guid.NewGuid().ToString(),
                requestParams = requestParams,
                preloadComplete = preloadComplete,
                preloadFailed = preloadFailed
            };
            mAdPreloadRequests[request.preloadRequestToken] = request;
            provider.HandleAdPreloadRequest(request.preloadRequestToken, adType, requestParams);
        }

        /// <summary>
        /// True only when the manager is initialized and the type's current provider is registered,
        /// available and reports the type preloaded; the base AdProvider returns false.
        /// </summary>
        public bool IsPreloaded(string adType)
        {
            if (!initialized)
            {
                return false;
            }
            AdTypeConfig adConfig = GetAdProviderConfig(adType);
            string providerID = adConfig.ProviderId;
            if (providerID == null || !IsProviderRegistered(providerID))
            {
                return false;
            }
            AdProvider provider = GetAdProvider(providerID);
            return provider != null && provider.IsPreloaded(adType);
        }

        /// <summary>
        /// Overload with no reward callback and no parameters.
        /// </summary>
        public void ShowAd(string adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable)
        {
            ShowAd(adType, adDisplayed, adClosed, adUnavailable, null);
        }

        /// <summary>
        /// Overload that passes a null reward callback.
        /// </summary>
        public void ShowAd(string adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable, Dictionary<string, object> adParams)
        {
            ShowAd(adType, adDisplayed, adClosed, adUnavailable, null, adParams);
        }

        /// <summary>
        /// Runs the same checks as PreloadAd and reports every refusal through adUnavailable. On
        /// success the request is stored under a fresh token, with its ad type kept for later
        /// rotation, before the provider is asked to show it.
        /// </summary>
        public void ShowAd(string adType, AdDisplayedDelegate adDisplayed, AdClosedDelegate adClosed, AdUnavailableDelegate adUnavailable, AdRewardReceived adRewardReceived, Dictionary<string, object> requestParams)
        {
            if (!initialized)
            {
                if (adUnavailable != null)
                {
                    adUnavailable();
                }
                return;
            }

            AdTypeConfig adConfig = GetAdProviderConfig(adType);
            string providerID = adConfig.ProviderId;
            if (providerID == null || !IsProviderRegistered(providerID))
            {
                Logger.Err("Cannot display ad of type: " + adType + " because that type is not mapped to a registered provider.");
                if (adUnavailable != null)
                {
                    adUnavailable();
                }
                return;
            }
            AdProvider provider = GetAdProvider(providerID);
            if (provider == null)
            {
                Logger.Log("Cannot show ad on provider " + providerID + " because that provider is not registered.");
                if (adUnavailable != null)
                {
                    adUnavailable();
                }
                return;
            }

            requestParams = AddDefaultRequestParams(requestParams);
            AdRequest request = new AdRequest()
            {
                requestToken = System.Guid.NewGuid().ToString(),
                adType = adType,
                adDisplayed = adDisplayed,
                adClosed = adClosed,
                adUnavailable = adUnavailable,
                adRewardReceived = adRewardReceived,
                requestParams = requestParams
            };

            mAdRequests[request.requestToken] = request;

            provider.HandleAdRequest(request.requestToken, adType, request.requestParams);
        }

        /// <summary>
        /// Queues the displayed callback but leaves the request open, because a closed or
        /// unavailable event is still expected for it.
        /// </summary>
        private void OnAdDisplayed(string requestToken)
        {
            AdRequest request = GetAdRequest(requestToken);
            if (request != null)
            {
                Logger.Log("OnAdDisplayed called for requestToken " + requestToken);
                if (request.adDisplayed != null)
                {
                    mActionQueue.QueueAction(delegate {
                        request.adDisplayed();
                    });
                }
            }
            else
            {
                Logger.Log("OnAdDisplayed called for requestToken " + requestToken + " but that request token was not found.");
            }
        }

        /// <summary>
        /// Ends the request, queues adUnavailable and counts a failure for the ad type. When the
        /// count reaches Ads.NumFailsBeforeNextProvider (default 1), the type rotates to its next
        /// provider and the count is reset. Example: with a setting of 3, the third unavailable
        /// result since the last rotation rotates the type and stores 0.
        /// </summary>
        private void OnAdUnavailable(string requestToken)
        {
            AdRequest request = GetAdRequest(requestToken);
            if (request != null)
            {
                Logger.Log("OnAdUnavailable called for requestToken " + requestToken);
                if (request.adUnavailable != null)
                {
                    mActionQueue.QueueAction(delegate { 
                        request.adUnavailable();
                    });
                }

                RemoveAdRequest(request);

                int numFails = 0;
                if (providerFailureCount.ContainsKey(request.adType))
                {
                    numFails = providerFailureCount[request.adType];
                }
                numFails++;
                int numBeforeNextProvider = AppConfig.Get<int>("Ads.NumFailsBeforeNextProvider", 1);
                if (numFails >= numBeforeNextProvider)
                {
                    IncrementCurrentProviderKey(request.adType);
                    numFails = 0;
                }
                providerFailureCount[request.adType] = numFails;
            }
            else
            {
                Logger.Log("OnAdUnavailable called for requestToken " + requestToken + " but that request token was not found.");
            }
        }

        /// <summary>
        /// Ends the request, queues adClosed with the reward flag and parameters, and counts a
        /// display for the type. A positive TimesDisplayed limit rotates the type when reached; for
        /// example, a limit of 2 rotates after the second close. A limit of 0 never rotates on
        /// displays. The rotation resets the count only when the type lists more than one provider.
        /// </summary>
        private void OnAdClosed(string requestToken, bool adRewarded, Dictionary<string, object> rewardParams)
        {
            AdRequest request = GetAdRequest(requestToken);
            if (request != null)
            {
                Logger.Log("OnAdClosed called for requestToken " + requestToken);
                if (request.adClosed != null)
                {
                    mActionQueue.QueueAction(delegate { 
                        request.adClosed(adRewarded, rewardParams);
                    });
                }

                RemoveAdRequest(request);

                int numTimesDisplayed = 0;
                if (currentAdProviderDisplayCount.ContainsKey(request.adType))
                {
                    numTimesDisplayed = currentAdProviderDisplayCount[request.adType];
                }
                numTimesDisplayed++;
                currentAdProviderDisplayCount[request.adType] = numTimesDisplayed;
                // This reads the config of the provider that is current now, which is the one that
                // just served the ad.
                AdTypeConfig adConfig = GetAdProviderConfig(request.adType);
                int maxTimesDisplayed = adConfig.DisplayCount;
                if (maxTimesDisplayed > 0 && numTimesDisplayed >= maxTimesDisplayed)
                {
                    IncrementCurrentProviderKey(request.adType);
                }
            }
            else
            {
                Logger.Log("OnAdClosed called for requestToken " + requestToken + " but that request token was not found.");
            }
        }

        /// <summary>
        /// Queues the reward callback without ending the request; the request stays open until the
        /// closed or unavailable event.
        /// </summary>
        private void OnAdRewardReceived(string requestToken, Dictionary<string, object> rewardParams)
        {
            AdRequest request = GetAdRequest(requestToken);
            if (request != null)
            {
                Logger.Log("OnAdRewardReceived called for requestToken " + requestToken);
                if (request.adRewardReceived != null)
                {
                    mActionQueue.QueueAction(delegate { 
                        request.adRewardReceived(rewardParams);
                    });
                }
            }
            else
            {
                Logger.Log("OnAdRewardReceived called for requestToken " + requestToken + " but that request token was not found.");
            }
        }

        /// <summary>
        /// Queues preloadComplete and drops the preload request; a token that is not found is only
        /// logged.
        /// </summary>
        private void OnAdPreloadRequestSucceeded(string preloadRequestToken)
        {
            AdPreloadRequest request = GetAdPreloadRequest(preloadRequestToken);
            if (request != null)
            {
                Logger.Log("OnAdPreloadRequestSucceeded called for requestToken " + preloadRequestToken);
                if (request.preloadComplete != null)
                {
                    mActionQueue.QueueAction(delegate {
                        request.preloadComplete();
                    });
                }
                RemoveAdPreloadRequest(request);
            }
            else
            {
                Logger.Log("OnAdPreloadRequestSucceeded called for requestToken " + preloadRequestToken + " but that request token was not found.");
            }
        }

        /// <summary>
        /// Queues preloadFailed and drops the request; preload failures do not change provider
        /// rotation.
        /// </summary>
        private void OnAdPreloadRequestFailed(string preloadRequestToken)
        {
            AdPreloadRequest request = GetAdPreloadRequest(preloadRequestToken);
            if (request != null)
            {
                Logger.Log("OnAdPreloadRequestFailed called for requestToken " + preloadRequestToken);
                if (request.preloadFailed != null)
                {
                    mActionQueue.QueueAction(delegate {
                        request.preloadFailed();
                    });
                }
                RemoveAdPreloadRequest(request);
            }
            else
            {
                Logger.Log("OnAdPreloadRequestFailed called for requestToken " + preloadRequestToken + " but that request token was not found.");
            }
        }

        /// <summary>
        /// Logs an error and returns null for an unknown token, for example an event for a request
        /// that has already been finalized.
        /// </summary>
        private AdRequest GetAdRequest(string requestToken)
        {
            if (!mAdRequests.ContainsKey(requestToken))
            {
                Logger.Err(string.Format("No ad request in progress for request token: {0}", requestToken));
                return null;
            }
            return mAdRequests[requestToken];
        }

        private void RemoveAdRequest(AdRequest request)
        {
            Logger.Log("Ad request finalized. Removing requestToken from active requests: " + request.requestToken);
            mAdRequests.Remove(request.requestToken);
        }

        private AdPreloadRequest GetAdPreloadRequest(string preloadRequestToken)
        {
            if (!mAdPreloadRequests.ContainsKey(preloadRequestToken))
            {
                Logger.Err(string.Format("No ad preload request in progress for preload request token: {0}", preloadRequestToken));
                return null;
            }
            return mAdPreloadRequests[preloadRequestToken];
        }

        private void RemoveAdPreloadRequest(AdPreloadRequest request)
        {
            Logger.Log("Ad preload request finalized. Removing requestToken from active preload requests: " + request.preloadRequestToken);
            mAdPreloadRequests.Remove(request.preloadRequestToken);
        }

        /// <summary>
        /// Unity calls LateUpdate on the main thread once per frame, so queued caller callbacks run
        /// there at the first LateUpdate after the provider event.
        /// </summary>
        void LateUpdate()
        {
            mActionQueue.Flush();
        }

        /// <summary>
        /// Reads Ads.Settings.&lt;type&gt;, takes the entry of its Providers array at the type's
        /// rotation index (0 if none is stored), and returns that entry's ID and TimesDisplayed.
        /// Throws KeyNotFoundException when the type's settings or the entry's ID are missing.
        /// </summary>
        private AdTypeConfig GetAdProviderConfig(string type)
        {
            Config settings = GetAdSettings(type);
            if (settings == null)
            {
                throw new KeyNotFoundException("Could not find ad settings for '" + type + "'");
            }
            Config[] providerSettings = settings.Get<Config[]>("Providers", null);
            int currentIndex = 0;
            if (currentAdProviderIndex.ContainsKey(type))
            {
                currentIndex = currentAdProviderIndex[type];
            }
            Config myConfig = providerSettings[currentIndex];
            AdTypeConfig adConfig = new AdTypeConfig() {
                ProviderId = myConfig.Get<string>("ID", null),
                DisplayCount = myConfig.Get<int>("TimesDisplayed", 0)
            };
            if (adConfig.ProviderId == null)
            {
                throw new KeyNotFoundException("Could not find a valid providerID for '" + type + "'");
            }
            return adConfig;
        }

        /// <summary>
        /// Advances the type's rotation index with wraparound and resets its display count; a type
        /// with one provider or none is left unchanged. With no stored index the current provider
        /// is index 0, so the next is 1. For example, with three providers the index goes 1, 2,
        /// then back to 0.
        /// </summary>
        private void IncrementCurrentProviderKey(string type)
        {
            Config settings = GetAdSettings(type);
            if (settings == null)
            {
                return;
            }
            Config[] providerSettings = settings.Get<Config[]>("Providers", null);
            if(providerSettings.Length <= 1)
            {
                return;
            }

            int currentIndex = 1;
            if (currentAdProviderIndex.ContainsKey(type))
            {
                currentIndex = currentAdProviderIndex[type];
                currentIndex++;
                if (currentIndex >= providerSettings.Length)
                {
                    currentIndex = 0;
                }
            }

            currentAdProviderIndex[type] = currentIndex;
            currentAdProviderDisplayCount[type] = 0;
        }

        private Config GetAdSettings(string type)
        {
            return AppConfig.Get<Config>("Ads.Settings." + type, null);
        }

        /// <summary>
        /// Writes into the caller's dictionary, not a copy, so after the call the caller's own
        /// dictionary holds the Uid key.
        /// </summary>
        private Dictionary<string, object> AddDefaultRequestParams(Dictionary<string, object> requestParams)
        {
            if (requestParams == null)
            {
                requestParams = new Dictionary<string, object>();
            }
            // Any Uid value the caller supplied is overwritten.
            requestParams["Uid"] = SystemInfo.deviceUniqueIdentifier;
            return requestParams;
        }
    }
}
