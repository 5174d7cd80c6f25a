// Stands in for Google Play Games services: the local player signs in; best scores per leaderboard and achievement progress are kept; the UIs are printed. Answers come on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi {
    public enum LeaderboardTimeSpan { AllTime = 3 }

    public enum UIStatus { Valid = 1, NotAuthorized = -3 }

    // No saved games are kept, so the configuration holds nothing.
    public struct PlayGamesClientConfiguration {
        public class Builder {
            public Builder EnableSavedGames() {
                return this;
            }

            public PlayGamesClientConfiguration Build() {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames {
    public class PlayGamesPlatform {
        private static PlayGamesPlatform instance;
        private bool authenticated;
        internal readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
        internal readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static PlayGamesPlatform Instance {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        /// <summary>
        /// The configuration is ignored here, unlike the plugin, which sets up its client from it.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) {
            instance = new PlayGamesPlatform();
        }

        /// <summary>
        /// This only returns the instance, unlike the plugin, which also sets Social.Active to this
        /// platform.
        /// </summary>
        public static PlayGamesPlatform Activate() {
            return Instance;
        }

        // Host/test side: the user declines the next sign-in.
        internal static bool declineNextSignIn;

        /// <summary>
        /// The silent flag is ignored and the answer depends only on declineNextSignIn, whereas the
        /// plugin skips any sign-in UI when silent is set.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent) {
            bool accepted = !declineNextSignIn;
            declineNextSignIn = false;
            PluginRunner.After(0f, () => {
                authenticated = accepted;
                Debug.Log(accepted ? "[PlayGames] signed in as the local player" : "[PlayGames] sign-in declined");
                callback(accepted);
            });
        }

        public void SignOut() {
            authenticated = false;
        }

        public bool IsAuthenticated() {
            return authenticated;
        }

        public void ReportScore(long score, string board, Action<bool> callback) {
            bool ok = authenticated && board != null;
            if (ok) {
                long best;
                // A higher score always counts as better here, whatever sort order the leaderboard
                // has in the Play Console.
                if (!bestScores.TryGetValue(board, out best) || score > best) {
                    bestScores[board] = score;
                }
            }
            PluginRunner.After(0f, () => callback(ok));
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            bool ok = authenticated && achievementID != null;
            if (ok) {
                double current;
                achievements.TryGetValue(achievementID, out current);
                achievements[achievementID] = Math.Max(current, Math.Min(progress, 100.0));
            }
            PluginRunner.After(0f, () => callback(ok));
        }

        public void ShowLeaderboardUI(string leaderboardId, LeaderboardTimeSpan span, Action<UIStatus> callback) {
            if (authenticated) {
                long best;
                string shown = bestScores.TryGetValue(leaderboardId, out best) ? best.ToString() : "no score";
                Debug.Log("[Leaderboard] " + leaderboardId + " (" + span + "): local player " + shown);
            }
            PluginRunner.After(0f, () => callback(authenticated ? UIStatus.Valid : UIStatus.NotAuthorized));
        }

        public void ShowAchievementsUI(Action<UIStatus> callback) {
            if (authenticated) {
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, double> a in achievements) {
                    lines.Add(a.Key + " " + a.Value + "%");
                }
                Debug.Log("[Achievements] " + (lines.Count > 0 ? string.Join(", ", lines) : "none"));
            }
            PluginRunner.After(0f, () => callback(authenticated ? UIStatus.Valid : UIStatus.NotAuthorized));
        }
    }
}
