using System.Collections;
using Cydalor.Core;
using UnityEngine;

/// <summary>
/// Flow responsible for: services booting, display of splash screens, and loading the main menu.
/// </summary>
public class LoadingFlow : AppFlow
{
	// Initialization state flags
	bool analyticsInitialized;
	/// <summary>
	/// Each flag is set on both success and failure of its service, so a failing service delays
	/// entry to the game but never blocks it.
	/// </summary>
	bool adsInitialized;
	bool splashScreenFinished;
	bool purchasingInitialized;
	bool playerConfigInitialized;
	bool socialGameServicesInitialized;

	/// <summary>
	/// Callbacks queued here run from Update via Flush, on a later frame than the event that queued
	/// them.
	/// </summary>
	ActionQueue _actionQueue = new ActionQueue();

	public LoadingFlow ()
	{}

	protected override void Start()
	{
		// Always call the base class so any _onStart events get called
		base.Start ();

		Logger.Log ("[LoadingFlow] Beginning Loading Flow");

		// Splash screens run in parallel with service setup. The game is entered only when both
		// have finished.
		StartCoroutine ("_StartSplashScreens");
		StartCoroutine (InitPhase1());
	}

	protected override void Update()
	{
		base.Update ();

		if (Input.GetKeyDown (KeyCode.Escape))
		{
			Application.Quit();
		}

		_actionQueue.Flush ();
	}

	IEnumerator InitPhase1()
	{
		// Short delay before config loading starts; the splash coroutine is already running.
		yield return new WaitForSeconds(.5f);

		/* ************************************ *
		 * Load Configuration Files
		 * ************************************ */	
		// Initialize the AppConfig
		AppConfig.Initialize("Config/Config");

		// Download the remote config
		yield return StartCoroutine(AppConfig.DownloadConfig());

		/* ********************************* *
		 * Locate and Initialize Platform
		 * ********************************* */

		// Allow the platform to initialize itself
		Platform.Init();

		if (AppConfig.Get<bool>("General.TrialModeEnabled", false))
		{
			// The platform is asked about trial mode only when remote or local config enables it;
			// otherwise trial is always off.
			BuildConfig.SetIsTrial(Platform.Main.IsTrialMode());
		}
		else
		{
			BuildConfig.SetIsTrial(false);
		}

		/* ************************************************ *
		 * Create Google Services Object and Initialize It
		 * ************************************************ */
		// Create the Google Services object
		SocialGameServices.Create();

		// Init the Google Services object
		SocialGameServices.Main.Init();

		// Any nonzero stored value requests a silent sign-in. GameplayService sets this to 1 on
		// its first Start.
		bool silentlyLogin = PlayerPrefs.GetInt("RequestedUserSignIn", 0) == 0 ? false: true;

		SocialGameServices.Main.SignIn(success =>
		{
			// The sign-in result is ignored. Player config loading starts whether or not sign-in
			// succeeded.
			socialGameServicesInitialized = true;

			PlayerConfig.LoadComplete += () =>
			{
				_actionQueue.QueueAction(() =>
				{
					// Clearing the event drops every subscriber, so a later LoadComplete cannot
					// start InitPhase2 a second time.
					PlayerConfig.LoadComplete = null;
					playerConfigInitialized = true;
					InitPhase2();
				});
			};
			PlayerConfig.Load();
		}, silentlyLogin);
	}

	void InitPhase2()
	{
		/* ************************************** *
		 * Create PurchaseManager and  Init it
		 * *********************************** */
		PurchaseManager.Create();
		// Success and failure share one handler. It removes both subscriptions, so it runs at most
		// once.
		PurchaseManager.Main.purchaseManagerInitialized += PurchaseManagerInitialized;
		PurchaseManager.Main.purchaseManagerFailedToInitialize += PurchaseManagerInitialized;
		PurchaseManager.Main.Init();

		/* ******************************** *
		 * Create Analytics and Init it
		 * ******************************** */
		// Create a new Analytics object
		Cydalor.Core.Analytics.Analytics.Create ();

		// Enable the default analytics providers
		Cydalor.Core.Analytics.Analytics.Main.InitProviders (
			delegate {
				// Success and failure of analytics are treated the same.
				analyticsInitialized = true;
				AttemptToEnterGame (); 
			},
			delegate { 
				analyticsInitialized = true;
				AttemptToEnterGame (); 
			}
		);

		/* ***************************** *
		 * Create AdManager and Init it
		 * **************************** */
		// Register the ad providers we want to use
		Cydalor.Core.Ads.AdManager.Main.RegisterAdProvider (
			new UnityAdProvider (),
			"UnityAd"
		);

		Cydalor.Core.Ads.AdManager.Main.RegisterAdProvider (
			new ChartboostAdProvider (),
			"Chartboost"
		);

		// Create a new AdManager
		Cydalor.Core.Ads.AdManager.Create ();
		Cydalor.Core.Ads.AdManager.Main.Init (
			// Callback that runs when the AdManager finishes initializing
			delegate {
				// If ads aren't enabled, don't preload one
				if (PlayerConfig.Get<bool>("AdsEnabled", true))
				{

					// Preload one of the desired ads next (don't bother if it doesnt succeed)
					Cydalor.Core.Ads.AdManager.Main.PreloadAd ("Interstitial");

					// Preload the ad we want but wait till it is loaded till moving on
					Cydalor.Core.Ads.AdManager.Main.PreloadAd (
						"Boot",
						delegate { 
							// Only the "Boot" preload is waited on, because RestartGame shows it
							// when the game scene opens. Either outcome lets boot continue.
							adsInitialized = true;
							AttemptToEnterGame();
						},
						delegate { 
							adsInitialized = true;
							AttemptToEnterGame();
						}, null
					);

				}
				else
				{
					adsInitialized = true;
					AttemptToEnterGame();
				}

			},

			// Callback that runs when the AdManager fails to initialize
			delegate {
				adsInitialized = true;
				AttemptToEnterGame (); 
			}
		);
	}

	void PurchaseManagerInitialized()
	{
		PurchaseManager.Main.purchaseManagerInitialized -= PurchaseManagerInitialized;
		PurchaseManager.Main.purchaseManagerFailedToInitialize -= PurchaseManagerInitialized;

		RegisterPurchaseHandlers();

		purchasingInitialized = true;
		AttemptToEnterGame ();
	}

	void PurchaseManagerInitializeFailed()
	{
		PurchaseManager.Main.purchaseManagerInitialized -= PurchaseManagerInitialized;
		PurchaseManager.Main.purchaseManagerFailedToInitialize -= PurchaseManagerInitialized;

		purchasingInitialized = true;
		AttemptToEnterGame ();
	}

	void RegisterPurchaseHandlers()
	{
		PurchaseManager.Main.RegisterPurchaseHandler (new RemoveAdsHandler (), "RemoveAdsHandler");
		PurchaseManager.Main.RegisterPurchaseHandler (new PurchasePlayerHandler (), "PurchasePlayerHandler");
	}

    IEnumerator _StartSplashScreens()
    {
        // Play splash screens
        yield return StartCoroutine(Cydalor.Core.UI.SplashScreenManager.Main.RunSplashScreens());

        // Clears any splash screens still up before the game scene loads.
        Cydalor.Core.UI.SplashScreenManager.Main.StopAll();

        splashScreenFinished = true;
        AttemptToEnterGame();
    }

	void AttemptToEnterGame()
	{
		Logger.Log(
			string.Format(
				"Attempting to enter game: splashScreenFinished[{0}] purchasingInitialized[{1}] analyticsInitialized[{2}] adsInitialized[{3}] playerConfigInitialized[{4}] socialGameServicesInitialized[{5}]", 
				splashScreenFinished, 
				purchasingInitialized, 
				analyticsInitialized, 
				adsInitialized, 
				playerConfigInitialized, 
				socialGameServicesInitialized
			)
		);
		// Social sign-in is not tested here. playerConfigInitialized is only set inside the
		// sign-in callback, so it implies sign-in has returned.
		if (
			splashScreenFinished 
			&& purchasingInitialized 
			&& analyticsInitialized 
			&& adsInitialized 
			&& playerConfigInitialized
		)
		{
			int appBootCount = PlayerConfig.Get<int>("AppBootCount", 0);
			appBootCount++;
			PlayerConfig.Set<int>("AppBootCount", appBootCount);

			// The count is incremented before the test, so the first boot sees 1 and logs a cold
			// session.
			if (appBootCount <= 1)
			{
				Cydalor.Core.Analytics.Analytics.Main.LogEvent("StartColdSession");
			}
			else
			{
				Cydalor.Core.Analytics.Analytics.Main.LogEvent("StartSession");
			}
		
			// Changes the scene to the Game scene
			SceneManager.Main.GoToScene("Game");
		}
	}
}
