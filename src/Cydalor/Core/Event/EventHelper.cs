namespace Cydalor.Core.Event
{
// Base of every event type: class MyEvent : EventHelper<MyEvent>
public class EventHelper<T> where T : EventHelper<T>
{
}
}
