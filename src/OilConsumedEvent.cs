/*
 * Event holding the latest oil consumption step and the running total.
 */
using Cydalor.Core.Event;

public class OilConsumedEvent : EventHelper<OilConsumedEvent>
{
	public float Delta;
	public float Total;
}
