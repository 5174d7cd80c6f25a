/*
 * Event type holding the new level reached, built on EventHelper.
 */
using Cydalor.Core.Event;

public class LeveledUpEvent : EventHelper<LeveledUpEvent>
{
	public int NewLevel;
}
