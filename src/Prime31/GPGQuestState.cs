namespace Prime31
{
	/// <summary>
	/// The different states that a quest can be in.
	/// </summary>
	/// <list type="bullet">
	/// <item>
	/// <description>Upcoming: this indicates the quest has not yet started</description>
	/// </item>
	/// <item>
	/// <description>Open: the quest is open and can be accepted by the player.</description>
	/// </item>
	/// <item>
	/// <description>Accepted: the quest has been accepted by the player.</description>
	/// </item>
	/// <item>
	/// <description>Completed: the player has completed the quest.</description>
	/// </item>
	/// <item>
	/// <description>Expired: the quest has expired</description>
	/// </item>
	/// <item>
	/// <description>Failed: the quest is in a failed state</description>
	/// </item>
	/// </list>
	public enum GPGQuestState
	{
		/// <summary>
		/// Upcoming is 0, so an unassigned GPGQuestState reads as Upcoming.
		/// </summary>
		Upcoming = 0,
		Open = 1,
		Accepted = 2,
		Completed = 3,
		/// <summary>
		/// The numbers are explicit, so reordering these lines leaves each state's value unchanged;
		/// renumbering does not.
		/// </summary>
		Expired = 4,
		Failed = 5
	}
}
