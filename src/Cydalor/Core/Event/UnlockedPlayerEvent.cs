/*
 * Event carrying the PlayerId string of the player that was unlocked.
 */
namespace Cydalor.Core.Event
{
public class UnlockedPlayerEvent : EventHelper<UnlockedPlayerEvent>
{
	public string PlayerId;
}
}
