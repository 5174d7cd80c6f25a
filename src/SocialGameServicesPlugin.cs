/*
 * Declares the operations each social game services backend provides. SocialGameServices holds one
 * instance, chosen at compile time by platform symbols, and forwards each of its public calls to
 * it; SignIn and SignOut report back through the given callbacks.
 */
using System;

public abstract class SocialGameServicesPlugin
{
	public abstract void Init();

	public abstract void SignIn(Action<bool> signInCompleteOrFailed, bool silently);

	public abstract void SignOut(Action completeCallback);

	public abstract bool IsAvailable();

	public abstract void ShowLeaderboard(string leaderboardId);

	public abstract void ShowAchievements();

	public abstract void ReportScore(string leaderboardId, long score);

	public abstract void LogAchievement(string achievementId);

	public abstract void LogAchievementProgress(string achievementId, float progress);
}
