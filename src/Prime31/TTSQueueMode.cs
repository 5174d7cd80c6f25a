namespace Prime31
{
	/// <summary>
	/// The different queue modes that can be used when calling the TTS's speak method
	/// <list type="bullet">
	/// <item>
	/// <description>Flush: Flushes the queue and speaks the passed in text</description>
	/// </item>
	/// <item>
	/// <description>Add: adds the passed in text to the end of the playback queue and displays/speaks it once playback reaches it</description>
	/// </item>
	/// </list>
	/// </summary>
	public enum TTSQueueMode
	{
		/// <summary>
		/// Flush is 0 and Add is 1 by position, so inserting a member before them shifts both
		/// values.
		/// </summary>
		Flush,
		Add
	}
}
