/*
 * Event with no payload, dispatched by PlayScreenMenu.PlayGame once play is accepted.
 */
using Cydalor.Core.Event;

public class PlayButtonPressedEvent : EventHelper<PlayButtonPressedEvent> {

}
