/*
 * Payload-free event, dispatched when ads are switched off, for example by purchase.
 */
namespace Cydalor.Core.Event
{
public class AdsDisabledEvent : EventHelper<AdsDisabledEvent>
{
}
}
