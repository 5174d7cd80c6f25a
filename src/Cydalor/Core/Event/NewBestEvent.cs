/*
 * Payload-free event type, dispatched and subscribed to by type through EventDispatcher.
 */
namespace Cydalor.Core.Event
{
public class NewBestEvent : EventHelper<NewBestEvent>
{
}
}
