/*
 * Connects the game's social-services plugin interface to the Google Play Games platform on
 * Android. Init must run first: it registers a saved-games-enabled configuration and activates the
 * platform, which every other method then reaches through PlayGamesPlatform.Instance. Achievement
 * methods map the game's achievement id to a platform id through AppConfig before reporting. Only
 * SignIn and SignOut call back to the caller; the UI and reporting callbacks here do nothing.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using System;

public class SocialGameServicesPluginAndroid : SocialGameServicesPlugin
{
	private Action _completeAction;
	public override void Init ()
	{		
		Debug.Log ("SocialGameServicesPluginAndroid: Init");

		// Activate the Google Play Games platform
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
				.Build();
		// The configuration is registered before Activate so that the activated instance uses it.
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();	
	}

	public override void SignIn (Action<bool> signInCompleteOrFailed, bool silently)
	{		
		Debug.Log ("SocialGameServicesPluginAndroid: SignIn");
		
		Action<bool> onAuthenticated = delegate(bool success) 
		{
			Debug.Log("AUTHENTICATE COMPLETE: " + success);
			signInCompleteOrFailed(success);
		};
		// When silently is true, sign-in is attempted without prompting; the result is passed
		// straight to the caller's callback.
		PlayGamesPlatform.Instance.Authenticate(onAuthenticated, silently);
	}

	public override void SignOut (Action completeCallback)
	{
		PlayGamesPlatform.Instance.SignOut();
		// The callback runs as soon as SignOut returns.
		completeCallback();
	}
	
	public override bool IsAvailable( )
	{
		Debug.Log ("SocialGameServicesPluginAndroid: IsAvailable");
		// Reports whether a player is signed in, not merely whether the platform exists.
		return PlayGamesPlatform.Instance.IsAuthenticated();
	}
	
	public override void ShowLeaderboard (string leaderboardId)
	{
		Debug.Log ("SocialGameServicesPluginAndroid: ShowLeaderboard");
		// The leaderboard always opens on the all-time view.
		LeaderboardTimeSpan timespan = LeaderboardTimeSpan.AllTime;
		Action<UIStatus> onShowLeaderboardFinished = delegate(UIStatus status)
		{
		};
		PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId, timespan, onShowLeaderboardFinished);		
	}

	public override void ShowAchievements()
	{
		Debug.Log ("SocialGameServicesPluginAndroid: ShowAchievements");
		Action<UIStatus> onShowAchievementsFinished = delegate(UIStatus status)
		{
		};
		PlayGamesPlatform.Instance.ShowAchievementsUI(onShowAchievementsFinished);
	}
		
	public override void ReportScore(string leaderboardId, long score)
	{
		Debug.Log ("SocialGameServicesPluginAndroid: ReportScore - " + leaderboardId);
		Action<bool> onReportScoreFinished = delegate(bool status) 
		{
		};
		PlayGamesPlatform.Instance.ReportScore(score, leaderboardId, onReportScoreFinished);
	}
	
	public override void LogAchievement (string achievementId)
	{
		// The id is read from the key "Achievements.<achievementId>.AndroidKey", with null when
		// the key is missing. Reporting 100 percent unlocks the achievement.
		string googleId = AppConfig.Get<string>(string.Format("Achievements.{0}.AndroidKey", achievementId), null);
		Action<bool> onAchievementUnlocked = delegate(bool status) 
		{
		};
		PlayGamesPlatform.Instance.ReportProgress (googleId, 100, onAchievementUnlocked);
	}

	public override void LogAchievementProgress (string achievementId, float progress)
	{
		Debug.Log("SocialGameServicesPluginAndroid: LogAchievementProgress: " + achievementId + "(" + progress + ")");
		string googleId = AppConfig.Get<string>(string.Format("Achievements.{0}.AndroidKey", achievementId), null);
		Action<bool> onAchievementProgress = delegate(bool status) {};
		// Progress is a fraction turned into a percentage and clamped, for example 0.35 gives 35,
		// 1.2 gives 100 and -0.1 gives 0.
		PlayGamesPlatform.Instance.ReportProgress(googleId, Mathf.Clamp(100.0f * progress, 0.0f, 100.0f), onAchievementProgress);
	}
}
