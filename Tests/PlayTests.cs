/*
 * Plays the whole game through PlayerRun: each test starts a run with optional saved prefs as
 * JSON, a served remote config, a setup word or launch arguments. It then sends typed commands
 * such as wait, tap, press, release, swipe, key, alert and screen, and checks the returned
 * transcript and the saved prefs. Hit and Miss play one step of a round, and Restart starts again
 * on the same save data, so the tests can check what persists. Most checks go through InOrder,
 * which requires each expected text to appear after the previous one.
 */
using System;
using System.Linq;
using Xunit;

// One test for each thing the game does, played through the player as a person types it.
public class PlayTests
{
	/// <summary>
	/// Prefs that mark the tutorial as seen. The JSON object is left open, so each test closes it
	/// with NoGift, "}" or more keys.
	/// </summary>
	const string Played = "{\"TutorialViewed\":\"True\"";
	// Levels up only after 120 more oil: no reward menu after a run.
	const string NoGift = ",\"PlayerLevel\":\"3\"}";

	/// <summary>
	/// Searches for each part, ordinally, after the end of the previous match, so matches cannot
	/// overlap: in "abb", the parts "ab" and "b" match at 0 and 2. On failure the message holds the
	/// whole transcript.
	/// </summary>
	static void InOrder(string text, params string[] parts)
	{
		int at = 0;
		foreach (string part in parts)
		{
			int found = text.IndexOf(part, at, StringComparison.Ordinal);
			Assert.True(found >= 0, "'" + part + "' missing (in order) in:\n" + text);
			at = found + part.Length;
		}
	}

	[Fact]
	public void BootStartsTheServicesThenThePlayScreen()
	{
		// The remote config enables trial mode and a boot ad from one provider, and the launch
		// arguments start in the Game scene, so boot comes from another flow.
		using (var run = new PlayerRun(proxy: Remote.Serve("{\"General\":{\"TrialModeEnabled\":true},\"Ads\":{\"Settings\":{\"Boot\":{\"Providers\":[{\"ID\":\"UnityAd\"}]}}}}"), args: "--scene Game"))
		{
			InOrder(run.Do("wait 10", "screen"), "Beginning from flow other than Boot", "Beginning Loading Flow", "Remote config loaded",
				"signed in", "StartColdSession", "[Ad] Unity Ads video shown", "[PlayScreenMenu]", "buttons: PlayGame");
			// The first boot counts 1 and starts a cold session. After Restart, the same save data
			// counts 2 and starts a plain session.
			Assert.Contains("\"AppBootCount\":\"1\"", run.Prefs);
			run.Restart();
			InOrder(run.Do("wait 10", "screen"), "StartSession", "[PlayScreenMenu]");
			Assert.Contains("\"AppBootCount\":\"2\"", run.Prefs);
		}
	}

	[Fact]
	public void FirstPlayIsTheTutorial()
	{
		using (var run = new PlayerRun())
		{
			// With no saved prefs, the first play opens the tutorial, and its quit button is not
			// shown yet.
			run.Do("wait 10", "tap PlayGame", "wait 3");
			string first = run.Do("screen");
			Assert.Contains("[TutorialMenu]", first);
			Assert.DoesNotContain("QuitTutorial", first);
			float[] straw = PlayerRun.Numbers(first, @"StrawArt: sprite Straw \S+ at \((\S+), (\S+)\)")[0];
			// One oil sprite sits at exactly the straw's x and y, so the tutorial's straw is over
			// its oil.
			Assert.Contains(PlayerRun.Numbers(first, @"Oil: sprite Oil \S+ at \((\S+), (\S+)\)"), o => o[0] == straw[0] && o[1] == straw[1]);
			// Four seconds later the quit button appears.
			InOrder(run.Do("wait 4", "screen"), "[TutorialMenu]", "buttons: QuitTutorial");
			Assert.Contains("\"TutorialViewed\":\"True\"", run.Prefs);
			// The tutorial's oil doesn't count toward the next gift.
			Assert.DoesNotContain("PlayerOil", run.Prefs);
			// The tutorial can be reopened from the play screen.
			InOrder(run.Do("tap QuitTutorial", "wait 3", "tap ShowTutorial", "wait 1", "screen"), "[TutorialMenu]");
		}
	}

	[Fact]
	public void ARoundScoresHitsAndEndsOnAMiss()
	{
		using (var run = new PlayerRun(Played + NoGift))
		{
			run.Do("wait 10", "tap PlayGame", "wait 2");
			// A press over a button (the store's, there before the first touch) does not grow the straw; letting go taps it.
			InOrder(run.Do("press OpenStore", "wait 1", "screen", "release", "wait 2", "screen"), "StrawArt: sprite Straw 0.2x0.5", "[StoreMenu]");
			run.Do("tap CloseStore", "wait 3");
			// A perfect hit scores 2, and all three score texts show it.
			InOrder(run.Hit(), "PerfectHit", "ReportScore", "Oil_Coming", "ScoreText: \"2\"", "BestTodayText: \"2\"", "BestEverText: \"2\"");
			string near = run.Hit(0.3f);
			// A hit 0.3 off the middle adds 1, making 3, without the perfect event.
			InOrder(near, "ScoreText: \"3\"");
			Assert.DoesNotContain("PerfectHit", near);
			// Held on: the straw stops at its full length (8) and goes in.
			Assert.Contains("StrawArt: sprite Straw 0.2x8.0", run.Do("press", "wait 1.9", "screen"));
			// Four more seconds at full length end the round as a miss with score 3, and one game
			// played is saved.
			string over = run.Do("wait 4", "screen", "release");
			InOrder(over, "GameOver [Score=3;", "[GameOverMenu]", "ScoreText: \"3\"", "BestTodayText: \"3\"", "BestEverText: \"3\"");
			Assert.Contains("\"NumGamesPlayed\":\"1\"", run.Prefs);
		}
	}

	[Fact]
	public void BestEverPersistsAndBestTodayResetsOnANewDay()
	{
		// An hour before today's midnight, written in ticks, so the saved today's best is from
		// yesterday.
		string yesterday = DateTime.Today.AddHours(-1).Ticks.ToString();
		using (var run = new PlayerRun(Played + ",\"HighScoreAllTime\":\"1\",\"HighScoreToday\":\"7\",\"TodaysBestScoreLastUpdate\":\"" + yesterday + "\"}"))
		{
			// Today's best starts at 0 because its last update was yesterday, while the best ever
			// of 1 stays.
			InOrder(run.Do("wait 10", "tap PlayGame", "wait 2", "screen"), "BestTodayText: \"0\"", "BestEverText: \"1\"");
			Assert.DoesNotContain("NewBestText", run.Do("screen"));
			// The perfect hit's 2 beats the best ever of 1, is reported and shows "New Best!".
			InOrder(run.Hit(), "ReportScore - leaderboard_best_ever", "NewBestText: \"New Best!\"", "BestEverText: \"2\"");
			// The leaderboard then shows the local player's 2.
			Assert.Contains("local player 2", run.Miss() + run.Do("tap ShowLeaderboard", "wait 1"));
			run.Restart();
			// On the same day after a restart, today's best of 2 is kept.
			InOrder(run.Do("wait 10", "tap PlayGame", "wait 2", "screen"), "BestTodayText: \"2\"", "BestEverText: \"2\"");
		}
	}

	[Fact]
	public void GameOverMenuRestartsSharesAndGoesBack()
	{
		using (var run = new PlayerRun(Played + "}"))
		{
			run.Do("wait 10", "tap PlayGame", "wait 2");
			run.Hit();
			string over = run.Miss() + run.Do("tap ShareGame", "tap ShowLeaderboard", "wait 1", "tap RestartGame", "wait 3", "screen");
			// The share message carries the score of 2 from the single perfect hit, and restarting
			// goes straight back into a round.
			InOrder(over, "[GameOverMenu]", "[Share] I found oil 2 times!", "[Leaderboard] leaderboard_best_ever", "[GameUIMenu]");
			// Restarting does not pass through the play screen.
			Assert.DoesNotContain("[PlayScreenMenu]", over);
			InOrder(run.Miss() + run.Do("tap GoToMainMenu", "wait 5", "screen"), "[GameOverMenu]", "[PlayScreenMenu]");
		}
	}

	[Fact]
	public void AdsShowAtBootAndBetweenRunsAndFailOver()
	{
		using (var run = new PlayerRun(Played + NoGift))
		{
			// An interstitial is shown at boot before the play screen.
			InOrder(run.Do("wait 10", "screen"), "[Ad] Chartboost interstitial shown (Startup)", "[PlayScreenMenu]");
			// Before TimeUntilFirstAd (30 s) no interstitial; after it one; then none until TimeBetweenAdsSeconds (120 s).
			Assert.DoesNotContain("[Ad]", run.Do("tap PlayGame", "wait 2") + run.Miss());
			// Waiting 30 seconds passes the first-ad time, so this game over shows an
			// interstitial.
			InOrder(run.Do("tap RestartGame", "wait 30") + run.Miss(), "[Ad] Chartboost interstitial shown (Default)", "[GameOverMenu]");
			// Only about 60 seconds after the last ad, there is none; 60 more pass the 120 seconds
			// between ads.
			Assert.DoesNotContain("[Ad]", run.Do("tap RestartGame", "wait 60") + run.Miss());
			Assert.Contains("[Ad] Chartboost interstitial shown (Default)", run.Do("tap RestartGame", "wait 60") + run.Miss());
		}
		// Chartboost has no boot ad (its preload is its first cache: interstitials go to Unity Ads): the play screen comes
		// without it, and the boot ad moves to Unity Ads for the next time.
		using (var run = new PlayerRun(Played + NoGift, "nocache", Remote.Serve("{\"Ads\":{\"Settings\":{\"Interstitial\":{\"Providers\":[{\"ID\":\"UnityAd\"}]}}}}")))
		{
			// With the "nocache" setup and interstitials routed to the other provider, boot
			// reaches the play screen with no ad.
			string boot = run.Do("wait 10", "screen");
			Assert.Contains("[PlayScreenMenu]", boot);
			Assert.DoesNotContain("[Ad]", boot);
			InOrder(run.Do("tap PlayGame", "wait 2") + run.Miss() + run.Do("tap GoToMainMenu", "wait 5", "screen"), "[Ad] Unity Ads video shown", "[PlayScreenMenu]");
		}
	}

	[Fact]
	public void RemoveAdsTurnsEveryAdOff()
	{
		// The "paid" setup lets the store purchase succeed.
		using (var run = new PlayerRun(Played + "}", setup: "paid"))
		{
			run.Do("wait 10", "tap PlayGame", "wait 2");
			Assert.Contains("RemoveAdsText", run.Miss());
			// The path picks the Purchase button under the game over menu.
			InOrder(run.Do("tap GameOverMenu/Purchase", "wait 2", "screen"), "[Store] buy Remove Ads for $1.99: paid", "[GameOverMenu]");
			Assert.DoesNotContain("RemoveAdsText", run.Do("screen"));
			Assert.Contains("\"AdsEnabled\":\"False\"", run.Prefs);
			// Waiting 40 seconds passes the first-ad time, yet no ad is shown after the purchase.
			string later = run.Do("tap RestartGame", "wait 40") + run.Miss() + run.Do("tap GoToMainMenu", "wait 5", "tap OpenStore", "wait 2", "screen");
			Assert.Contains("[StoreMenu]", later);
			Assert.DoesNotContain("RemoveAdsText", later);
			run.Restart();
			string boot = run.Do("wait 10", "screen");
			Assert.Contains("[PlayScreenMenu]", boot);
			// Ads stay off across a restart.
			Assert.DoesNotContain("[Ad]", later + boot);
		}
	}

	[Fact]
	public void StoreBuysOrUsesCharacters()
	{
		using (var run = new PlayerRun(Played + ",\"PlayerUnlocked.Player02\":\"True\"}"))
		{
			// The store opens on Player00, which can be used because it is unlocked.
			InOrder(run.Do("wait 10", "tap OpenStore", "wait 2", "screen"), "[StoreMenu]", "Character: sprite Player00", "Use the Oil Kid", "BuyButtonText: \"Use\"");
			// One swipe left shows Player01, which is locked and offered at $0.99.
			InOrder(run.Do("swipe left", "wait 1", "screen"), "Character: sprite Player01", "Buy the Cowboy", "BuyButtonText: \"$0.99\"");
			// Without the "paid" setup, the purchase fails with an alert.
			InOrder(run.Do("tap ChooseItem", "wait 1", "screen"), "[Alert] Purchase Error");
			// The saved unlock lets Player02 be used.
			InOrder(run.Do("alert Ok", "swipe left", "wait 1", "screen"), "Use the Miner", "BuyButtonText: \"Use\"");
			string used = run.Do("tap ChooseItem", "wait 5", "screen");
			// Using it closes the store, and the scene shows Player02.
			InOrder(used, "[PlayScreenMenu]", "[Scene]", "Character: sprite Player02");
			Assert.DoesNotContain("[StoreMenu]", used);
			// Three swipes net one step right, from Player02 to Player01.
			InOrder(run.Do("tap OpenStore", "wait 2", "swipe right", "swipe left", "swipe right", "wait 1", "screen"), "[StoreMenu]", "Character: sprite Player01");
			InOrder(run.Do("tap CloseStore", "wait 2", "screen"), "[PlayScreenMenu]");
		}
	}

	[Fact]
	public void RestorePurchasesShowsTheResult()
	{
		using (var run = new PlayerRun())
		{
			string restored = run.Do("wait 10", "tap RestorePurchases", "wait 1", "screen");
			// The spinner shows while restoring and is gone once the message appears.
			InOrder(restored, "[Spinner]", "[MessageMenu]", "Title: \"Purchases Restored\"");
			Assert.DoesNotContain("[Spinner]", restored.Substring(restored.IndexOf("[MessageMenu]")));
			Assert.DoesNotContain("[MessageMenu]", run.Do("tap CloseMessage", "wait 1", "screen"));
		}
		// The store can't be reached: boot goes on, and the restore reports its failure.
		using (var run = new PlayerRun(setup: "nostore"))
		{
			// With the "nostore" setup, boot still reaches the play screen and the restore reports
			// failure.
			InOrder(run.Do("wait 10", "tap RestorePurchases", "wait 1", "screen"), "[PlayScreenMenu]", "[MessageMenu]", "Title: \"Restore Failed\"");
		}
	}

	[Fact]
	public void OilLevelsUpIntoRewards()
	{
		using (var run = new PlayerRun(Played + ",\"PlayerOil\":\"25\"}"))
		{
			// 25 of the 30 needed for the next gift is shown as 83%.
			InOrder(run.Do("wait 10", "tap PlayGame", "wait 2", "screen"), "NextUnlockText: \"Next Gift:\\n25/30\"", "PercentText: \"83%\"");
			// The hit's oil reaches the gift, and the next target becomes 50.
			InOrder(run.Hit(), "NextUnlockText: \"Next Gift:\\n", "/50\"");
			InOrder(run.Miss(), "[RewardMenu]", "Choose a gift!");
			string gift = run.Do("tap ChooseReward", "wait 3", "screen");
			// Reads the id of the character given as the gift.
			string id = PlayerRun.Match(gift, @"\[RewardMenu\][^\[]*Character: sprite (Player\d+)");
			Assert.Contains("Start playing with", gift);
			// Closing and using the reward then offers a reward ad for another gift.
			InOrder(run.Do("tap CloseRewardMenuAndUseReward", "wait 1", "screen"), "[RewardMenu]", "RewardAdText");
			InOrder(run.Do("tap WatchRewardAd", "wait 5", "screen"), "[Ad] Unity Ads video shown", "[RewardMenu]", "Choose a gift!");
			InOrder(run.Do("tap ChooseReward", "wait 3", "tap CloseRewardMenu", "wait 2", "screen"), "[GameOverMenu]");
			// The gift raised the saved level to 2.
			Assert.Contains("\"PlayerLevel\":\"2\"", run.Prefs);
			// The next round uses the gifted character; the space ends the id so it cannot match a
			// longer name.
			InOrder(run.Do("tap RestartGame", "wait 3", "screen"), "[GameUIMenu]", "Character: sprite " + id + " ");
		}
		// With no reward ad to show, the offer answers with a message and closes.
		using (var run = new PlayerRun(Played + ",\"PlayerOil\":\"25\"}", setup: "noreward"))
		{
			run.Do("wait 10", "tap PlayGame", "wait 2");
			run.Hit();
			run.Miss();
			// With the "noreward" setup there is no reward ad, and the offer answers with a
			// message.
			InOrder(run.Do("tap ChooseReward", "wait 3", "tap CloseRewardMenuAndUseReward", "wait 1", "tap WatchRewardAd", "wait 1", "screen"), "[MessageMenu]", "Ads Unavailable");
			InOrder(run.Do("tap CloseMessage", "wait 2", "screen"), "[GameOverMenu]");
		}
	}

	[Fact]
	public void RatePromoAfterARewardAndStorePromoEveryNRuns()
	{
		// The store promo after every run (remote config) but a rewarded one.
		using (var run = new PlayerRun(Played + ",\"PlayerOil\":\"25\",\"NumGamesPlayed\":\"2\"}", proxy: Remote.Serve("{\"Gameplay\":{\"NumRunsBetweenPromos\":1}}")))
		{
			// Past the first-ad time, but a rewarded run shows no interstitial.
			run.Do("wait 10", "tap PlayGame", "wait 30");
			run.Hit();
			// The rewarded run leads to the rate promo and shows no interstitial, though the
			// first-ad time has passed.
			string rewarded = run.Miss() + run.Do("tap ChooseReward", "wait 3", "tap CloseRewardMenu", "wait 1", "tap SkipRewardAd", "wait 2", "screen");
			InOrder(rewarded, "[RatePromoMenu]", "[GameOverMenu]");
			Assert.DoesNotContain("[Ad]", rewarded);
			Assert.Contains("[Store] review page", run.Do("tap Rate", "wait 1"));
			// Rating opens the review page and saves that the game was rated.
			Assert.Contains("\"HasRatedGame\":\"True\"", run.Prefs);
			string promo = run.Do("tap RestartGame", "wait 3") + run.Miss();
			// Reads the character named by the store promo.
			string name = PlayerRun.Match(promo, "PlayerName: \"(.+)\"");
			InOrder(promo, "[StorePromoMenu]", "[GameOverMenu]");
			// The promo's store opens on that character.
			InOrder(run.Do("tap StorePromoMenu/OpenStore", "wait 2", "screen"), "[StoreMenu]", "Buy the " + name);
			// The promo's store returns to the game over menu; or, using a character (the first one), leaves the play screen alone.
			string closed = run.Do("tap CloseStore", "wait 2", "screen");
			Assert.Contains("[GameOverMenu]", closed);
			Assert.DoesNotContain("[StoreMenu]", closed);
			run.Do("tap RestartGame", "wait 3");
			run.Miss();
			// Fifteen swipes right reach the first character, which is then used.
			string used = run.Do(new[] { "tap StorePromoMenu/OpenStore", "wait 2" }.Concat(Enumerable.Repeat("swipe right", 15)).Concat(new[] { "tap ChooseItem", "wait 3", "screen" }).ToArray());
			Assert.Contains("[PlayScreenMenu]", used);
			Assert.DoesNotContain("[GameOverMenu]", used);
			// The play screen still starts rounds normally; a perfect hit scores 2.
			Assert.Contains("ScoreText: \"2\"", run.Do("tap PlayGame", "wait 2") + run.Hit());
		}
	}

	[Fact]
	public void SettingsToggleAndMuteIsKept()
	{
		using (var run = new PlayerRun(Played + "}"))
		{
			Assert.Contains("[SettingsMenu]", run.Do("wait 10", "tap OpenSettingsMenu", "wait 1", "screen"));
			// The settings button toggles the menu, and the close button also closes it.
			Assert.DoesNotContain("[SettingsMenu]", run.Do("tap OpenSettingsMenu", "wait 1", "screen"));
			Assert.DoesNotContain("[SettingsMenu]", run.Do("tap OpenSettingsMenu", "wait 1", "tap CloseSettingsMenu", "wait 1", "screen"));
			// While muted, no sound lines appear and the mute button shows the off sprite.
			string muted = run.Do("tap MuteGame", "tap OpenStore", "wait 2", "tap CloseStore", "wait 2", "screen");
			Assert.DoesNotContain("[Sound]", muted);
			Assert.Contains("MuteSprite: sprite SoundOff", muted);
			run.Restart();
			// The mute is kept across a restart, and unmuting brings the menu sounds back.
			Assert.Contains("MuteSprite: sprite SoundOff", run.Do("wait 10", "screen"));
			Assert.DoesNotContain("[Sound]", run.Do("tap OpenStore", "wait 2", "tap CloseStore", "wait 2"));
			InOrder(run.Do("tap MuteGame", "tap OpenStore", "wait 1", "screen"), "[Sound] MenuHide", "[StoreMenu]");
		}
	}

	[Fact]
	public void LanguagesChangeTextsAndAreKept()
	{
		using (var run = new PlayerRun(Played + "}"))
		{
			InOrder(run.Do("wait 10", "screen"), "\"Let's find some oil!\"", "PlayButtonText: \"PLAY\"");
			// Russian switches the texts to the Russian font.
			InOrder(run.Do("tap OpenSettingsMenu", "tap SwichToLanguage_RU", "wait 1", "screen"), "(Font_RU)", "PlayButtonText: \"ИГРАТЬ\" (Font_RU)");
			string jp = run.Do("tap SwichToLanguage_JP", "wait 1", "screen");
			// Japanese uses its own font at scale 0.9, and the Russian text is gone.
			Assert.Contains("(Font_JP, scale 0.9)", jp);
			Assert.DoesNotContain("ИГРАТЬ", jp);
			run.Restart();
			// The choice is kept, with its fonts.
			Assert.Contains("PlayButtonText: \"プレイ\" (Font_JP, scale 0.9)", run.Do("wait 10", "screen"));
			// Switching back to English restores the English texts and font.
			InOrder(run.Do("tap OpenSettingsMenu", "tap SwichToLanguage_EN", "wait 1", "screen"), "\"Let's find some oil!\" (Font_EN)", "PlayButtonText: \"PLAY\" (Font_EN)");
		}
	}

	[Fact]
	public void LeaderboardAndAchievementsFromThePlayScreen()
	{
		// The player declined the sign-in at boot: the leaderboard signs in first.
		using (var run = new PlayerRun(setup: "nosignin"))
		{
			// The "nosignin" setup declines the sign-in at boot.
			Assert.Contains("[PlayGames] sign-in declined", run.Do("wait 10"));
			InOrder(run.Do("tap ShowLeaderboard", "wait 1", "tap ShowAchievements", "wait 1"),
				"[PlayGames] signed in as the local player", "[Leaderboard] leaderboard_best_ever (AllTime): local player no score", "[Achievements]");
		}
	}

	[Fact]
	public void BackKeyClosesOrAsksToQuit()
	{
		using (var run = new PlayerRun(Played + "}"))
		{
			// On the play screen the back key asks to exit; Cancel removes the alert.
			InOrder(run.Do("wait 10", "key Escape", "wait 1", "screen"), "[PlayScreenMenu]", "[Alert] Exit: Are you sure you would like to exit? [Ok] [Cancel]");
			Assert.DoesNotContain("[Alert]", run.Do("alert Cancel", "wait 1", "screen"));
			// In the store the back key returns to the play screen, and at game over it returns
			// there too.
			InOrder(run.Do("tap OpenStore", "wait 2", "key Escape", "wait 2", "screen"), "[PlayScreenMenu]");
			InOrder(run.Do("tap PlayGame", "wait 2") + run.Miss() + run.Do("key Escape", "wait 5", "screen"), "[GameOverMenu]", "[PlayScreenMenu]");
			// Confirming the exit ends the run.
			run.Do("key Escape", "wait 1", "alert Ok", "wait 1");
			Assert.True(run.Ended);
			// In Boot the back key quits at once: the next command is never read.
			run.Restart();
			// "> wait 1" would appear if the command after the key had been read.
			Assert.DoesNotContain("> wait 1", run.Do("wait 0.1", "key Escape", "wait 1"));
			Assert.True(run.Ended);
		}
	}

	[Fact]
	public void LegacyBonusUnlocksEveryCharacterOnce()
	{
		// Saved prefs with this key award the bonus: Player01 to Player15 are unlocked.
		using (var run = new PlayerRun("{\"RequestedUserSignIn\":1}"))
		{
			Assert.Contains("[Legacy Bonus] Awarded characters", run.Do("wait 10"));
			for (int i = 1; i <= 15; i++) Assert.Contains("\"PlayerUnlocked.Player" + i.ToString("00") + "\":\"True\"", run.Prefs);
			run.Restart();
			// After a restart the bonus is not given again, and a fresh run never gets it.
			Assert.DoesNotContain("[Legacy Bonus]", run.Do("wait 10"));
		}
		using (var fresh = new PlayerRun())
		{
			Assert.DoesNotContain("[Legacy Bonus]", fresh.Do("wait 10"));
		}
	}

	[Fact]
	public void LevelStreamsBlocksByGroupAndTheme()
	{
		// Two of the start group's templates off, and the deep group from the 5th block on (remote config).
		string remote = "{\"Gameplay\":{\"DisabledBlockTemplates\":[\"Block_Shallow\",\"Block_Middle\"],\"BlockGroupStartingDistances\":{\"Deep\":4}}}";
		using (var run = new PlayerRun(Played + NoGift, proxy: Remote.Serve(remote)))
		{
			// The start group has one template left per theme: the theme's own (oil at y -2.5 or -3.5).
			float first = OnlyOilDepth(run.Do("wait 10", "screen"));
			// The first round's oil lies at one of the two themes' depths.
			Assert.Contains(first, new[] { -2.5f, -3.5f });
			run.Do("tap PlayGame", "wait 2");
			string ahead = run.Hit() + run.Hit() + run.Hit() + run.Hit();
			// After four hits the deep group is active, as the remote config sets it to start from
			// the 5th block.
			Assert.Contains("[Log] Active Group: 4", ahead);
			string after = ahead.Substring(ahead.LastIndexOf("[Scene]"));
			Assert.Contains("OilCaveSign: \"0\"", after);
			// Among the blocks ahead, the oil signs read 0 and 10.
			Assert.Contains("OilCaveSign: \"10\"", after);
			// Some oil lies ahead at a positive x.
			Assert.Contains(PlayerRun.Numbers(after, @"Oil: sprite Oil \S+ at \((\S+), (\S+)\)"), o => o[0] > 0);
			float second = OnlyOilDepth(run.Miss() + run.Do("tap RestartGame", "wait 3", "screen"));
			// The depths add to −6, −2.5 + −3.5, so the next round uses the other theme.
			Assert.Equal(-6f, first + second);
		}
	}

	static float OnlyOilDepth(string text)
	{
		// Reads only the last scene dump in the transcript.
		string scene = text.Substring(text.LastIndexOf("[Scene]"));
		float[] depths = PlayerRun.Numbers(scene, @"Oil: sprite Oil \S+ at \(\S+, (\S+)\)").Select(o => o[0]).Distinct().ToArray();
		// The scene must hold oil at exactly one distinct depth; on failure the message shows the
		// whole transcript.
		Assert.True(depths.Length == 1, text);
		return depths[0];
	}
}
