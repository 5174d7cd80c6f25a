using System;
using System.Collections.Generic;
using ChartboostSDK;
using Cydalor.Core;
using Cydalor.Core.Ads;
using Cydalor.Core.Event;
using Cydalor.Core.UI;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The rules of the services around the round: menus, ads and purchases.
public class ServiceTests : InProcess
{
	public class TestMenu : UIMenu
	{
		/// <summary>
		/// The menu's hooks and callbacks append here, so each test can assert their order.
		/// </summary>
		public List<string> log = new List<string>();

		void OnMenuShow() { log.Add("show"); }
		void PostMenuShow() { log.Add("shown"); }
		void OnMenuHide() { log.Add("hide"); }
	}

	// A menu under the UIManager whose "Show" state turns a child on after half a second.
	TestMenu Menu(out GameObject child)
	{
		// An existing UIManager.Main is reused, so only the first test to call this creates one.
		if (UIManager.Main == null) new GameObject("UIManager").AddComponent<UIManager>();
		GameObject go = Make("TestMenu", false);
		go.transform.parent = UIManager.Main.transform;
		child = new GameObject("Child");
		child.transform.parent = go.transform;
		// The child starts off, so only the Show state's activate list can turn it on.
		child.SetActive(false);
		var menu = go.AddComponent<TestMenu>();
		menu.initialState = "Idle";
		// Show runs for 0.5 seconds; the tests expect 20 frames to fall short of that and 40 to
		// pass it.
		menu.StateList.Items.Add(new UIState { name = "Show", duration = 0.5f, activate = new[] { child } });
		menu.OnClosed += () => menu.log.Add("closed");
		return menu;
	}

	[Fact]
	public void AShownMenuIsActiveAtOnceAndCallsBackAfterItsTransition()
	{
		GameObject child;
		TestMenu menu = Menu(out child);
		Assert.Equal("Idle", menu.CurrentState);
		// The menu is active and visible at once, but "shown" and the callback wait for the Show
		// state to end.
		UIManager.Main.ShowMenu<TestMenu>(() => menu.log.Add("callback"));
		Assert.True(menu.gameObject.activeSelf && menu.IsVisible());
		Assert.Equal(new[] { "show" }, menu.log);
		Frames(20);
		Assert.False(child.activeSelf);
		Frames(20);
		Assert.True(child.activeSelf);
		Assert.Equal(new[] { "show", "shown", "callback" }, menu.log);
	}

	[Fact]
	public void AHiddenMenuClosesAfterItsTransitionAndHidingItAgainDoesNothing()
	{
		GameObject child;
		TestMenu menu = Menu(out child);
		UIManager.Main.ShowMenu<TestMenu>();
		Frames(40);
		menu.log.Clear();
		UIManager.Main.HideMenu<TestMenu>(() => menu.log.Add("callback"));
		// The menu stops being visible at once but stays active until its hide has finished.
		Assert.False(menu.IsVisible());
		Assert.True(menu.gameObject.activeSelf);
		Assert.Equal(new[] { "hide" }, menu.log);
		Frames(40);
		Assert.False(menu.gameObject.activeSelf || child.activeSelf);
		Assert.Equal(new[] { "hide", "closed", "callback" }, menu.log);
		// Hiding an already closed menu must add nothing to the log, which stays at three entries.
		UIManager.Main.HideMenu<TestMenu>();
		Frames(40);
		Assert.Equal(3, menu.log.Count);
	}

	[Fact]
	public void AShowDuringAHideWins()
	{
		GameObject child;
		TestMenu menu = Menu(out child);
		UIManager.Main.ShowMenu<TestMenu>();
		// Show, hide and show again in one frame must leave the menu shown, with no "closed" in
		// the log.
		UIManager.Main.HideMenu<TestMenu>();
		UIManager.Main.ShowMenu<TestMenu>();
		Frames(60);
		Assert.True(menu.IsVisible() && menu.gameObject.activeSelf && child.activeSelf);
		Assert.DoesNotContain("closed", menu.log);
	}

	// The game's networks registered as it does (and one switched off); an interstitial goes to Chartboost twice, then
	// to Unity Ads once, and moves on after two failures. A round preloads it (as a restart does), shows it (as a game
	// over does) and notes who showed it (only a finished Unity Ads video rewards) or "none".
	[Fact]
	public void AnAdTypeMovesToTheNextProviderAfterItsFailuresAndItsDisplayCount()
	{
		Config("{\"Ads\":{\"NumFailsBeforeNextProvider\":2,\"Providers\":{\"Off\":{\"Enabled\":false},\"Chartboost\":{\"AndroidAppID\":\"a\",\"AndroidAppSignature\":\"s\"}," +
			"\"UnityAd\":{\"AndroidGameID\":\"g\",\"Interstitial\":{\"AndroidZoneID\":\"z\"}}},\"Settings\":{\"Interstitial\":{\"Providers\":" +
			"[{\"ID\":\"Chartboost\",\"TimesDisplayed\":2},{\"ID\":\"UnityAd\",\"TimesDisplayed\":1}]}}}}");
		var ads = Make<AdManager>();
		ads.RegisterAdProvider(new UnityAdProvider(), "UnityAd");
		ads.RegisterAdProvider(new ChartboostAdProvider(), "Chartboost");
		ads.RegisterAdProvider(new UnityAdProvider(), "Off");
		// "Off" has Enabled false, so registering it has no effect.
		Assert.False(ads.IsProviderRegistered("Off"));
		var order = new List<string>();
		void Round()
		{
			ads.PreloadAd("Interstitial");
			Frames(2);
			ads.ShowAd("Interstitial", null, (rewarded, p) => order.Add(rewarded ? "UnityAd" : "Chartboost"), () => order.Add("none"));
			Host.RunSeconds(3);
		}
		// This round runs before Init and gives "none". After Init, two NotCached rounds use up
		// Chartboost's two failures. Unity Ads then rewards once and, after one display, passes
		// back to Chartboost.
		Round();
		ads.Init(() => { }, () => { });
		Chartboost.NextResult = CBResult.NotCached;
		Round();
		Chartboost.NextResult = CBResult.NotCached;
		Round();
		// Chartboost shows twice, the limit of TimesDisplayed 2, so the turn passes to Unity Ads.
		Round();
		Round();
		Round();
		// A single Unity Ads failure is below the limit of two, so the next round retries Unity
		// Ads, which rewards. Chartboost follows.
		Advertisement.NextResult = ShowResult.Failed;
		Round();
		Round();
		Round();
		Assert.Equal(new[] { "none", "none", "none", "UnityAd", "Chartboost", "Chartboost", "none", "UnityAd", "Chartboost" }, order);
		// "Boot" is not in Settings, so showing that ad type throws KeyNotFoundException.
		Assert.Throws<KeyNotFoundException>(() => ads.ShowAd("Boot", null, null, null));
	}

	[Fact]
	public void PurchasesFailCancelOrFulfilThroughTheirHandler()
	{
		PurchaseManager store = PurchaseManager.Main;
		// PurchaseManager.Main lives across tests, so it is set up only once.
		if (!store.CanPurchase())
		{
			store.RegisterPurchaseHandler(new RemoveAdsHandler(), "RemoveAdsHandler");
			store.Init();
			Frames(2);
		}
		var log = new List<string>();
		PurchaseManager.PurchaseCompletedDelegate completed = item => log.Add("completed, ads " + PlayerConfig.Get("AdsEnabled", true));
		PurchaseManager.PurchaseCancelledDelegate cancelled = item => log.Add("cancelled");
		PurchaseManager.PurchaseFailedDelegate failed = (item, error) => log.Add(item.title + " " + item.price + ": " + error);
		store.Purchase("remove_ads", completed, cancelled, failed);
		// A purchase started while another is pending in the same frame throws ArgumentException.
		Assert.Throws<ArgumentException>(() => store.Purchase("remove_ads"));
		Frames(1);
		store.Purchase("remove_ads", completed, cancelled, failed);
		// Failing with "Cancelled" sends the purchase to the cancelled callback instead of the
		// failed one.
		Prime31.GoogleIABManager.PurchaseFailed("Cancelled", 1);
		Frames(1);
		var disabled = Singleton<Context>.Instance.GetEventDispatcher().Subscribe<AdsDisabledEvent>(e => log.Add("ads off"));
		// With paid set, the purchase dispatches AdsDisabledEvent before completing, so the log
		// reads AdsEnabled as False.
		Prime31.GoogleIAB.paid = true;
		try
		{
			store.Purchase("remove_ads", completed, cancelled, failed);
			Frames(1);
			store.RestorePurchases(() => log.Add("restored"), error => log.Add(error));
			Frames(1);
		}
		finally
		{
			// paid and the subscription are shared by the whole process, so they are undone even
			// if a step throws.
			Prime31.GoogleIAB.paid = false;
			Singleton<Context>.Instance.GetEventDispatcher().Unsubscribe(disabled);
		}
		Assert.Equal(new[] { "Remove Ads $1.99: Payment declined", "cancelled", "ads off", "completed, ads False", "ads off", "restored" }, log);
	}
}
