/*
 * Adapts Chartboost interstitials to the AdProvider contract. Init reads the Android app ID and
 * signature from AppConfig, configures the SDK and subscribes to its interstitial events. Preload
 * and show requests use the Startup location for "Boot" ads and Default otherwise. They store the
 * caller's token in a field, and the SDK callbacks later report the outcome against that token.
 * Only one pending preload token and one pending show token are held, so a newer request
 * overwrites the older one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Cydalor.Core.Ads;
using ChartboostSDK;

/// <summary>
/// Ad provider wrapper for Chartboost SDK.
/// </summary>
public class ChartboostAdProvider : AdProvider
{
	/// <summary>
	/// Token of the ad being shown. It is set before showInterstitial so the display and dismiss
	/// callbacks can report against it, and it is cleared on dismiss.
	/// </summary>
	private string currentRequestToken;
	/// <summary>
	/// Token of a preload waiting on the SDK cache. It is cleared once success or failure is
	/// reported, so later cache callbacks report nothing.
	/// </summary>
	private string currentPreloadRequestToken;

    public ChartboostAdProvider()
    {

    }

	public override void Init()
	{
		string androidAppID = AppConfig.Get<string>("Ads.Providers.Chartboost.AndroidAppID", null);
		string androidAppSignature = AppConfig.Get<string>("Ads.Providers.Chartboost.AndroidAppSignature", null);
		
		// Both keys are required; otherwise initFailedDelegate fires and no SDK events are
		// subscribed.
		if(androidAppID != null && androidAppSignature != null)
		{
			CBSettings settings = CBSettings.Instance;
			settings.SetAndroidAppId(androidAppID);
			settings.SetAndroidAppSecret(androidAppSignature);
			
			GameObject CBLoader = new GameObject("Chartboost");
			UnityEngine.Object.DontDestroyOnLoad(CBLoader);
			
			Chartboost.didFailToLoadInterstitial += DidFailToLoadInterstitial;
			Chartboost.didDismissInterstitial += DidDismissInterstitial;
			Chartboost.didCloseInterstitial += DidCloseInterstitial;
			Chartboost.didCacheInterstitial += DidCacheInterstitial;
			Chartboost.shouldDisplayInterstitial += ShouldDisplayInterstitial;
			Chartboost.didDisplayInterstitial += DidDisplayInterstitial;

			initCompleteDelegate(this);
		}
		else
		{
			initFailedDelegate(this);
		}
	}
	
	public override bool IsAvailable()
	{
		return true;
	}

	public override bool IsPreloaded(string adType)
	{
		// Checks only the Default location whatever adType is, so a cached Startup ad is not seen
		// here.
		return Chartboost.hasInterstitial(CBLocation.Default);
	}
	
	public override void HandleAdPreloadRequest(string preloadRequestToken, string adType, Dictionary<string, object> adRequestParams)
	{
		CBLocation loc = CBLocation.Default;
		if(adType.Equals("Boot"))
		{
			loc = CBLocation.Startup;
		}
		
		// An ad already cached succeeds at once without storing the token.
		if(Chartboost.hasInterstitial(loc))
		{
			adPreloadSucceededDelegate(preloadRequestToken);
		}
		else
		{
			currentPreloadRequestToken = preloadRequestToken;

			Chartboost.cacheInterstitial(loc);
		}
	}

	public override void HandleAdRequest(string requestToken, string adType, Dictionary<string, object> adRequestParams)
	{
		CBLocation loc = CBLocation.Default;
		if(adType.Equals("Boot"))
		{
			loc = CBLocation.Startup;
		}
		
		if(Chartboost.hasInterstitial(loc))
		{
			currentRequestToken = requestToken;
			
			Chartboost.showInterstitial(loc);
		}
		else
		{
			// This method does not start caching when nothing is cached.
			adUnavailableDelegate(requestToken);
		}
	}

	private void DidFailToLoadInterstitial(CBLocation location, CBImpressionError error)
	{
		Logger.Log(string.Format("DidFailToLoadInterstitial: {0} at location {1}", error, location));
		if(currentPreloadRequestToken != null)
		{
			adPreloadFailedDelegate(currentPreloadRequestToken);
			currentPreloadRequestToken = null;
		}
	}
	private void DidDismissInterstitial(CBLocation location)
	{
		Logger.Log("DidDismissInterstitial: " + location);
		if(currentRequestToken != null)
		{
			adClosedDelegate(currentRequestToken, false, null);
			currentRequestToken = null;
		}
	}
	private void DidCloseInterstitial(CBLocation location)
	{
		Logger.Log("DidCloseInterstitial: " + location);
	}
	private void DidCacheInterstitial(CBLocation location)
	{
		Logger.Log("DidCacheInterstitial: " + location);
		if(currentPreloadRequestToken != null)
		{
			adPreloadSucceededDelegate(currentPreloadRequestToken);
			currentPreloadRequestToken = null;
		}
	}
	private bool ShouldDisplayInterstitial(CBLocation location)
	{
		Logger.Log("ShouldDisplayInterstitial: " + location);
		return true;
	}
	private void DidDisplayInterstitial(CBLocation location)
	{
		Logger.Log("DidDisplayInterstitial: " + location);
		// The token is kept after display and cleared only on dismiss.
		if(currentRequestToken != null)
		{
			adDisplayedDelegate(currentRequestToken);
		}
	}
}
