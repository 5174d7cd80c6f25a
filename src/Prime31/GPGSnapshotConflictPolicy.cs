namespace Prime31
{
	/// <summary>
	/// The different conflict policy enums that can be used when calling the showSavedGamesWithPolicy method
	/// </summary>
	/// <list type="bullet">
	/// <item>
	/// <description>MostRecentlyModified: The most recently modified snapshot will be chosen.</description>
	/// </item>
	/// <item>
	/// <description>LastKnownGood: The last known good snapshot will be chosen.</description>
	/// </item>
	/// </list>
	public enum GPGSnapshotConflictPolicy
	{
		/// <summary>
		/// No member is 0, so an unset field of this type matches neither policy.
		/// </summary>
		MostRecentlyModified = 3,
		LastKnownGood = 2
	}
}
