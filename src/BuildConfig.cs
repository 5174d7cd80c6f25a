/*
 * Holds global static debug, logging and trial switches. SetBuildProfile records the profile and
 * overwrites the five switches from it.
 */
using UnityEngine;

public class BuildConfig {

	public static bool DebugDrawEnabled;
	public static bool DebugStatsEnabled = false;
	public static bool LoggingEnabled;
	public static bool DebugMenuEnabled;
	public static bool ReportingEnabled;
	public static BuildProfile Profile;
	
	static bool _isTrial = false;
	
	public static void SetIsTrial (bool trial) {
		_isTrial = trial;
	}
	
	public static bool IsTrial() {
		return _isTrial;
	}
	
	public static void SetBuildProfile(BuildProfile profile) {
        Profile = profile;

        // With these values, Debug and Release both turn on only logging. Any other profile sets
        // Profile but leaves the switches as they were, including the false default of
        // DebugStatsEnabled.
        if (profile == BuildProfile.Debug) {
            DebugStatsEnabled = false;
            DebugDrawEnabled = false;
            LoggingEnabled = true;
            DebugMenuEnabled = false;
            ReportingEnabled = false;
        } else if (profile == BuildProfile.Release) {
            DebugStatsEnabled = false;
            DebugDrawEnabled = false;
            LoggingEnabled = true;
            DebugMenuEnabled = false;
            ReportingEnabled = false;
        }
    }
	
}
