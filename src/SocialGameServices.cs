using System;
using Cydalor.Core.UI;
using UnityEngine;

public class SocialGameServicesPluginEditor : SocialGameServicesPlugin
{
	public override void Init()
	{
		Logger.Log("Initializing SocialGameServicesEditor");
	}

	public override void SignIn(Action<bool> signInCompleteOrFailed, bool silently)
	{
		Logger.Log("Signing in to social game services");
		signInCompleteOrFailed(true);
	}

	public override void SignOut(Action completeCallback)
	{
		Logger.Log("Signing out of social game services");
		completeCallback();
	}

	public override bool IsAvailable()
	{
		return true;
	}

	public override void ShowLeaderboard(string leaderboardId)
	{
		MessageMenu.Main.ShowMessage("Mock Leaderboard: '" + leaderboardId + "'", "Leaderboard Will Be Shown Here");
	}

	public override void LogAchievement(string achievementId)
	{
		Debug.Log("LOG ACHIEVEMENT: " + achievementId);
	}

	public override void LogAchievementProgress(string achievementId, float progress)
	{
		Debug.Log("LOG ACHIEVEMENT PROGRESS: " + achievementId + "(" + progress + ")");
	}

	public override void ShowAchievements()
	{
		Debug.Log("SHOW ACHIEVEMENTs");
	}

	public override void ReportScore(string leaderboardId, long score)
	{
		Logger.Log("Reporting score for leaderboard: " + leaderboardId + " [" + score + "]");
	}
}

public class SocialGameServices : SingletonBehaviour<SocialGameServices>
{
	private SocialGameServicesPlugin mPlugin;

	protected override void Awake()
	{
#if UNITY_EDITOR
		mPlugin = new SocialGameServicesPluginAndroid();
#elif UNITY_ANDROID
		mPlugin = new SocialGameServicesPluginAndroid();
#else
		mPlugin = new SocialGameServicesPluginEditor();
#endif
	}

	public void Init()
	{
		mPlugin.Init();
	}

	public void SignIn(Action<bool> completeOrFailAction, bool silently)
	{
		mPlugin.SignIn(completeOrFailAction, silently);
	}

	public void SignOut(Action completeAction)
	{
		mPlugin.SignOut(completeAction);
	}

	public bool IsAvailable()
	{
		return mPlugin.IsAvailable();
	}

	public void ShowLeaderboard(string leaderboardId)
	{
		mPlugin.ShowLeaderboard(leaderboardId);
	}

	public void ShowAchievements()
	{
		mPlugin.ShowAchievements();
	}

	public void ReportScore(string leaderboardId, long score)
	{
		mPlugin.ReportScore(leaderboardId, score);
	}

	public void LogAchievement(string achievementId)
	{
		mPlugin.LogAchievement(achievementId);
	}

	public void LogAchievementProgress(string achievementId, float progress)
	{
		mPlugin.LogAchievementProgress(achievementId, progress);
	}
}
