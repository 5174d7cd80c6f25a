// Stands in for the game's scene files (not part of the source): the Boot and Game scenes composed in code.
using System.Collections.Generic;
using Cydalor.Core;
using Cydalor.Core.UI;
using Cydalor.Core.Utility;
using UnityEngine;
using static Prefabs;

public static class Scenes
{
	public static void Register()
	{
		Host.RegisterScene("Boot", Boot);
		Host.RegisterScene("Game", Game);
	}

	static void Camera()
	{
		GameObject cam = Obj("Main Camera", null, 0, 0);
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		cam.Add<UnityEngine.Camera>(c => { c.orthographic = true; c.orthographicSize = 5; });
	}

	static void Boot()
	{
		Camera();
		Obj("LoadingFlow").Add<LoadingFlow>();
		GameObject splashes = Obj("SplashScreenManager");
		var list = new List<GameObject>();
		foreach (string logo in new[] { "StudioLogo", "GameLogo" })
		{
			GameObject s = Sprite(splashes.transform, "Splash_" + logo, logo, 8, 4).gameObject;
			s.SetActive(false);
			list.Add(s);
		}
		splashes.Add<SplashScreenManager>(m => m.splashScreens = list);
	}

	static void Game()
	{
		Camera();
		Obj("AppFlow").Add<AppFlow>();
		Obj("RestartApp").Add<RestartApp>();
		Obj("LanguageManager").Add<LanguageManager>();

		// The world: the main panner with the ground blocks, a slower one with hills behind.
		Obj("Level").Add<LevelPanner>(p => {
			p.isMainPanner = true;
			p.levelGroups.Add(Group("Start", 0, blocks[0], blocks[1], blocks[3], blocks[4]));
			p.levelGroups.Add(Group("Deep", 8, blocks[1], blocks[2], blocks[4], blocks[5]));
			p.tutorialGroup = Group(null, 0, tutorialBlock);
		});
		Obj("Background", null, 0, 6).Add<LevelPanner>(p => {
			p.speedMutliplier = 0.5f;
			p.levelGroups.Add(Group(null, 0, hills));
		});
		Obj("PlayerSpawn", null, -4, 0).Add<SpawnPoint>(s => s.id = "player");

		Obj("UnlockablesService").Add<UnlockablesService>();
		Obj("CheckpointService").Add<CheckpointService>();
		Obj("PlayerLevelService").Add<PlayerLevelService>();
		Obj("GameplayService").Add<GameplayService>();

		Transform ui = Obj("UIManager").Add<UIManager>().transform;
		PlayScreen(ui);
		Settings(ui);
		GameUI(ui);
		Tutorial(ui);
		Reward(ui);
		RatePromo(ui);
		StorePromo(ui);
		GameOver(ui);
		Store(ui);
		Menu<PauseMenu>(ui);
		Text(Menu<LoadingMenu>(ui).transform, "LoadingText", "Loading...", 0, 0);
		Message(ui);
	}

	static LevelGroup Group(string key, int requireBlocksVisited, params LevelBlock[] templates)
	{
		return new LevelGroup { groupKey = key, requireBlocksVisited = requireBlocksVisited, blockTemplates = new List<LevelBlock>(templates) };
	}

	// A text whose font, scale or position follows the language.
	static tk2dTextMesh Localized(tk2dTextMesh text, Vector3 ruPosition, Vector3 jpScale)
	{
		text.gameObject.Add<LanguageSettings>(s => {
			s.fontForEN = new tk2dFontData { name = "Font_EN" };
			s.fontForRU = new tk2dFontData { name = "Font_RU" };
			s.fontForJP = new tk2dFontData { name = "Font_JP" };
			s.overwriteENFontScale = s.overwriteJPFontScale = true;
			s.ENFontScale = Vector3.one;
			s.JPFontScale = jpScale;
			s.overwriteENFontPosition = s.overwriteRUFontPosition = true;
			s.ENFontPosition = text.transform.localPosition;
			s.RUFontPosition = ruPosition;
			text.font = s.fontForEN;
		});
		return text;
	}

	static void PlayScreen(Transform ui)
	{
		var m = Menu<PlayScreenMenu>(ui);
		m.gameObject.Add<LocalizationUpdateComponentText>();
		Localized(Text(m.transform, "LetsFindSomeOilText", "Let's find some oil!", 0, 3), new Vector3(0, 3.2f, 0), new Vector3(0.8f, 0.8f, 1));
		Localized(Text(Button(m, "PlayGame", 0, -1.5f).transform, "PlayButtonText", "PLAY", 0, 0), new Vector3(0, 0.1f, 0), new Vector3(0.9f, 0.9f, 1));
		m.muteButtonSprite = Sprite(Button(m, "MuteGame", 7.5f, 4).transform, "MuteSprite", "SoundOn", 0.8f, 0.8f, 0, 0, "SoundOff");
		Button(m, "OpenSettingsMenu", 5.5f, 4);
		Button(m, "OpenStore", -7.5f, 4);
		Button(m, "ShowTutorial", -6, -4);
		Button(m, "ShowLeaderboard", -3.5f, -4);
		Button(m, "ShowAchievements", -1, -4);
		Button(m, "RestorePurchases", 1.5f, -4);
		Button(m, "RateGame", 4, -4);
	}

	static void Settings(Transform ui)
	{
		var m = Menu<SettingsMenu>(ui);
		m.gameObject.Add<LanguageSelection>();
		Text(m.transform, "SettingsTitle", "Settings", 6, 2.5f);
		Button(m, "SwichToLanguage_EN", 6, 1.5f);
		Button(m, "SwichToLanguage_RU", 6, 0.5f);
		Button(m, "SwichToLanguage_JP", 6, -0.5f);
		Button(m, "CloseSettingsMenu", 6, -1.5f);
	}

	static void GameUI(Transform ui)
	{
		var m = Menu<GameUIMenu>(ui, "GameInactiveState");
		GameObject newBest = Text(m.transform, "NewBestText", "New Best!", 0, 3).gameObject;
		newBest.SetActive(false);
		m.StateList.Items.AddRange(new[] { State("Show", null, new[] { newBest }), State("Hide", null),
			State("GameInactiveState", null, new[] { newBest }), State("NewBestState", new[] { newBest }) });
		m.scoreText = Text(m.transform, "ScoreText", "0", 0, 4);
		m.bestTodayText = Text(m.transform, "BestTodayText", "0", 5.5f, 4.3f);
		m.bestEverText = Text(m.transform, "BestEverText", "0", 5.5f, 3.7f);
		m.perfectHitText = Text(m.transform, "PerfectHitText", "Perfect!", 0, 0);
		m.perfectHitText.gameObject.SetActive(false);
		m.storeButton = Obj("StoreButton", m.transform);
		Button(m, "OpenStore", -7.5f, 4, m.storeButton.transform);
		m.perfectParticleEffect = perfectEffect;
		m.perfectHitAudio = "PerfectHit";
		GameObject bottle = Obj("OilBottle", m.transform, 7.5f, 1.5f);
		tk2dTextMesh next = Text(bottle.transform, "NextUnlockText", "", 0, 1.2f), percent = Text(bottle.transform, "PercentText", "", 0, 0);
		tk2dClippedSprite level = Obj("OilLevel", bottle.transform).Add<tk2dClippedSprite>();
		m.oilBottle = bottle.Add<OilBottle>(b => { b.nextUnlockText = next; b.percentText = percent; b.oilLevelSprite = level; });
	}

	static void Tutorial(Transform ui)
	{
		var m = Menu<TutorialMenu>(ui);
		Text(m.transform, "TutorialText", "Tutorial: hold to stretch the straw into the oil", 0, 3.5f);
		m.expandHint = Text(m.transform, "ExpandHint", "Watch the straw find the oil!", 0, 2.5f).gameObject;
		m.expandHint.SetActive(false);
		m.quitButton = Button(m, "QuitTutorial", 7, 4).gameObject;
	}

	static void Reward(Transform ui)
	{
		var m = Menu<RewardMenu>(ui);
		GameObject choose = Text(m.transform, "ChooseText", "Choose a gift!", 0, 3).gameObject;
		GameObject boxes = Obj("Boxes", m.transform);
		for (int i = -1; i <= 1; i++)
		{
			tk2dUIItem item = Button(m, "ChooseReward", i * 4, 0, boxes.transform);
			Sprite(item.transform, "Box", "GiftBox", 2, 2);
			m.rewardBoxes.Add(item.gameObject.Add<RewardBox>(b => { b.boxBreak = boxBreak; b.unselectedTween = new Tween { offset = new Vector3(0, -0.5f, 0), duration = 0.3f }; }));
		}
		m.selectedBoxTween = new Tween { offset = new Vector3(0, 0.5f, 0), duration = 0.4f };

		GameObject reward = Obj("Reward", m.transform);
		m.rewardName = Text(reward.transform, "RewardName", "", 0, 2);
		m.rewardTextIcon = Sprite(reward.transform, "RewardTextIcon", "OilIcon", 0.5f, 0.5f, 1, 2);
		m.rewardSprite = Sprite(reward.transform, "RewardSprite", "OilReward", 2, 2, 0, 0);
		m.rewardContainer = Obj("RewardContainer", reward.transform, 0, -1).transform;
		Text(reward.transform, "NextRewardLabel", "Next gift at", -1, -2.5f);
		m.nextRewardPrice = Text(reward.transform, "NextRewardPrice", "", 1.5f, -2.5f);
		Button(m, "CloseRewardMenu", 5, -4, reward.transform);
		GameObject use = Obj("UseReward", reward.transform);
		m.startPlayingWithText = Text(use.transform, "StartPlayingWithText", "", 0, -3.3f);
		Button(m, "CloseRewardMenuAndUseReward", 0, -4, use.transform);

		GameObject ad = Obj("RewardAd", m.transform);
		Text(ad.transform, "RewardAdText", "Watch a video for one more gift?", 0, 1);
		Button(m, "WatchRewardAd", -2, -1, ad.transform);
		Button(m, "SkipRewardAd", 2, -1, ad.transform);

		m.StateList.Items.AddRange(new[] {
			State("Show", new[] { choose, boxes }, new[] { reward, ad }), State("Hide", null),
			State("SelectedBox", null, new[] { choose }), State("RewardedState", new[] { reward }, new[] { boxes }),
			State("UnlockedPlayer", new[] { use }), State("UnlockedOil", null, new[] { use }),
			State("RewardAdState", new[] { ad }, new[] { reward, boxes }) });
	}

	static void RatePromo(Transform ui)
	{
		var m = Menu<RatePromoMenu>(ui);
		Text(m.transform, "RateText", "Enjoying the game? Rate it!", 0, 1);
		Button(m, "Rate", -2, -1);
		Button(m, "Close", 2, -1);
	}

	static void StorePromo(Transform ui)
	{
		var m = Menu<StorePromoMenu>(ui);
		Text(m.transform, "PromoText", "New in the store:", -5, -1.5f);
		m.playerName = Text(m.transform, "PlayerName", "", -5, -2);
		Button(m, "OpenStore", -5, -3);
	}

	// The remove-ads item: a StoreItem whose button calls its Purchase.
	static GameObject RemoveAds(Transform parent, float x, float y)
	{
		GameObject group = Obj("RemoveAds", parent, x, y);
		Text(group.transform, "RemoveAdsText", "Remove Ads", 0, 0.7f);
		var item = Obj("Purchase", group.transform).Add<StoreItem>(s => s.purchaseID = "remove_ads");
		item.priceText = Text(Button(item, "Purchase", 0, 0).transform, "PriceText", "", 0, 0);
		return group;
	}

	static void GameOver(Transform ui)
	{
		var m = Menu<GameOverMenu>(ui);
		GameObject removeAds = RemoveAds(m.transform, 6, -2);
		m.StateList.Items.AddRange(new[] { State("HideDisableAdsButton", null, new[] { removeAds }), State("ShowDisableAdsButton", new[] { removeAds }) });
		Text(m.transform, "GameOverText", "Game Over", 0, 3.5f);
		m.scoreText = Text(m.transform, "ScoreText", "", 0, 2.5f);
		m.bestTodayText = Text(m.transform, "BestTodayText", "", -2, 1.5f);
		m.bestEverText = Text(m.transform, "BestEverText", "", 2, 1.5f);
		Button(m, "RestartGame", 0, 0);
		Button(m, "GoToMainMenu", -3, -1);
		Button(m, "ShareGame", 0, -1);
		Button(m, "ShowLeaderboard", 3, -1);
		Button(m, "MoreGames", 0, -4);
	}

	static void Store(Transform ui)
	{
		var m = Menu<StoreMenu>(ui);
		m.playerScrollList = Obj("PlayerScrollList", m.transform, 0, 0.5f).Add<PagedScrollArea>();
		m.playerStoreItemPrefab = storeTile;
		m.unlockTitleText = Text(m.transform, "UnlockTitleText", "", 0, 3.5f);
		m.unlockPlayerComment = Text(m.transform, "UnlockPlayerComment", "", 0, 2.5f);
		m.buyButtonText = Text(Button(m, "ChooseItem", 0, -3).transform, "BuyButtonText", "", 0, 0);
		m.removeAdsText = RemoveAds(m.transform, 6, -3.5f);
		Button(m, "CloseStore", -7.5f, 4);
	}

	static void Message(Transform ui)
	{
		var m = Menu<MessageMenu>(ui);
		m.title = Text(m.transform, "Title", "", 0, 2);
		m.message = Text(m.transform, "Message", "", 0, 0.5f);
		m.closeButton = Button(m, "CloseMessage", 0, -2);
		m.closeButtonText = Text(m.closeButton.transform, "CloseButtonText", "Ok", 0, 0);
		m.extraButton = Button(m, "ChooseExtra", 3, -2);
		m.extraButtonText = Text(m.extraButton.transform, "ExtraButtonText", "", 0, 0);
	}
}
