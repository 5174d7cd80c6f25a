using System;
using System.Collections.Generic;
using Cydalor.Core;
using Cydalor.Core.Ads;
using Cydalor.Core.Event;
using Cydalor.Core.UI;
using UnityEngine;
using Xunit;

// The rules of the services around the round: menus, ads and purchases.
public class ServiceTests : InProcess
{
	public class TestMenu : UIMenu
	{
		public List<string> log = new List<string>();

		void OnMenuShow() { log.Add("show"); }
		void PostMenuShow() { log.Add("shown"); }
		void OnMenuHide() { log.Add("hide"); }
	}

	// A menu under the UIManager whose "Show" state turns a child on after half a second.
	TestMenu Menu(out GameObject child)
	{
		if (UIManager.Main == null) new GameObject("UIManager").AddComponent<UIManager>();
		GameObject go = Make("TestMenu", false);
		go.transform.parent = UIManager.Main.transform;
		child = new GameObject("Child");
		child.transform.parent = go.transform;
		child.SetActive(false);
		var menu = go.AddComponent<TestMenu>();
		menu.initialState = "Idle";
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
		Assert.False(menu.IsVisible());
		Assert.True(menu.gameObject.activeSelf);
		Assert.Equal(new[] { "hide" }, menu.log);
		Frames(40);
		Assert.False(menu.gameObject.activeSelf || child.activeSelf);
		Assert.Equal(new[] { "hide", "closed", "callback" }, menu.log);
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
		UIManager.Main.HideMenu<TestMenu>();
		UIManager.Main.ShowMenu<TestMenu>();
		Frames(60);
		Assert.True(menu.IsVisible() && menu.gameObject.activeSelf && child.activeSelf);
		Assert.DoesNotContain("closed", menu.log);
	}

	// An ad network answering at once: shows, or has none.
	class Network : AdProvider
	{
		public bool hasAds = true;
		public int shown;

		public override void Init() { initCompleteDelegate(this); }
		public override void HandleAdPreloadRequest(string token, string adType, Dictionary<string, object> p) { adPreloadSucceededDelegate(token); }
		public override void HandleAdRequest(string token, string adType, Dictionary<string, object> p)
		{
			if (!hasAds)
			{
				adUnavailableDelegate(token);
				return;
			}
			shown++;
			adDisplayedDelegate(token);
			adClosedDelegate(token, false, null);
		}
	}

	AdManager Ads(out Network first, out Network second)
	{
		Config("{\"Ads\":{\"NumFailsBeforeNextProvider\":2,\"Providers\":{\"Off\":{\"Enabled\":false}},\"Settings\":{\"Interstitial\":{\"Providers\":" +
			"[{\"ID\":\"First\",\"TimesDisplayed\":2},{\"ID\":\"Second\",\"TimesDisplayed\":1}]}}}}");
		var ads = Make<AdManager>();
		ads.RegisterAdProvider(first = new Network(), "First");
		ads.RegisterAdProvider(second = new Network(), "Second");
		ads.RegisterAdProvider(new Network(), "Off");
		return ads;
	}

	[Fact]
	public void AnAdTypeMovesToTheNextProviderAfterItsDisplayCount()
	{
		Network first, second;
		AdManager ads = Ads(out first, out second);
		int closed = 0, unavailable = 0;
		ads.ShowAd("Interstitial", null, (r, p) => closed++, () => unavailable++);
		Assert.Equal(1, unavailable);
		Assert.False(ads.IsProviderRegistered("Off"));
		ads.Init(() => { }, () => { });
		var order = new List<int>();
		for (int i = 0; i < 5; i++)
		{
			int before = first.shown;
			ads.ShowAd("Interstitial", null, (r, p) => closed++, () => unavailable++);
			order.Add(first.shown > before ? 1 : 2);
			Assert.Equal(i, closed);
			Frames(1);
		}
		Assert.Equal(new[] { 1, 1, 2, 1, 1 }, order);
		Assert.Equal(5, closed);
		Assert.Throws<KeyNotFoundException>(() => ads.ShowAd("Boot", null, null, null));
	}

	[Fact]
	public void AnAdTypeMovesToTheNextProviderAfterItsFailures()
	{
		Network first, second;
		AdManager ads = Ads(out first, out second);
		ads.Init(() => { }, () => { });
		first.hasAds = false;
		int unavailable = 0;
		for (int i = 0; i < 3; i++) ads.ShowAd("Interstitial", null, null, () => unavailable++);
		Frames(1);
		Assert.Equal(2, unavailable);
		Assert.Equal(1, second.shown);
	}

	[Fact]
	public void PurchasesFailCancelOrFulfilThroughTheirHandler()
	{
		PurchaseManager store = PurchaseManager.Main;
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
		Assert.Throws<ArgumentException>(() => store.Purchase("remove_ads"));
		Frames(1);
		store.Purchase("remove_ads", completed, cancelled, failed);
		Prime31.GoogleIABManager.PurchaseFailed("Cancelled", 1);
		Frames(1);
		var disabled = Singleton<Context>.Instance.GetEventDispatcher().Subscribe<AdsDisabledEvent>(e => log.Add("ads off"));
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
			Prime31.GoogleIAB.paid = false;
			Singleton<Context>.Instance.GetEventDispatcher().Unsubscribe(disabled);
		}
		Assert.Equal(new[] { "Remove Ads $1.99: Payment declined", "cancelled", "ads off", "completed, ads False", "ads off", "restored" }, log);
	}
}
