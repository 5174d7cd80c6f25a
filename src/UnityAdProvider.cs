/*
 * Adapts Unity Ads to AdProvider. Init sets up the SDK from an AppConfig game ID, preload requests
 * are acknowledged immediately, and show requests resolve a zone ID per ad type. AdResult maps the
 * SDK outcome onto the base delegates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Cydalor.Core.Ads;

public class UnityAdProvider : AdProvider
{
    /// <summary>
    /// Only one request token is held at a time; AdResult reports against it and then clears it.
    /// </summary>
    private string currentRequestToken;

	public UnityAdProvider () {}

	public override void Init() {
        string gameID = AppConfig.Get<string>("Ads.Providers.UnityAd.AndroidGameID", null);
        
		Debug.Log ("Unity Ads Supported: " + Advertisement.isSupported);
		
        // Success is reported right after Advertisement.Initialize returns, without waiting for
        // any SDK callback.
        if (gameID != null && Advertisement.isSupported) {
            Advertisement.Initialize (gameID);
            initCompleteDelegate(this);
		} else {
            initFailedDelegate(this);
        }
	}

	public override bool IsAvailable() {
		return true;
    }

    public override bool IsPreloaded(string adType) {
        return true;
    }

    public override void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams) {
        Debug.Log ("HANDLING UNITY AD PRELOAD REQUEST" + adType);
        adPreloadSucceededDelegate(preloadRequestToken);
    }

    public override void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams) {
		Debug.Log ("HANDLING UNITY AD SHOW REQUEST: " + adType);
	
        // For adType "Rewarded", the key is Ads.Providers.UnityAd.Rewarded.AndroidZoneID. A
        // missing entry reports the ad as unavailable instead of showing it.
        string adZoneIdKey = String.Format("Ads.Providers.UnityAd.{0}.AndroidZoneID", adType);
        string adZoneId = AppConfig.Get<string>(adZoneIdKey, null);
        
        if (adZoneId == null) {
            Debug.Log ("NO ZONE ID: " + adType);
            adUnavailableDelegate(requestToken);
            return;
        }
        
        currentRequestToken = requestToken;
        
        ShowOptions showOptions = new ShowOptions {
            resultCallback = result => AdResult(result, adRequestParams)
        };
		
        Advertisement.Show(adZoneId, showOptions);        
    }

    void AdResult (ShowResult result, Dictionary<string, object> adRequestParams) {
        Debug.Log ("UNITY AD RESULT: " + result);
        switch (result) {
        case ShowResult.Failed:
            adUnavailableDelegate(currentRequestToken);
            break;
        case ShowResult.Skipped:
            adClosedDelegate(currentRequestToken, false, null);
            break;
	// A finished view reports the reward with the request's parameters, then displayed, then
	// closed with true. A skip closes with false and gives no reward.
	case ShowResult.Finished:
            adRewardReceievedDelegate(currentRequestToken, adRequestParams);
            adDisplayedDelegate(currentRequestToken);
            adClosedDelegate(currentRequestToken, true, null);
            break;
        }
        
        currentRequestToken = null;
    }
        
}
