/*
 * Event carrying the tk2dUILayout item that was selected on a scroll page.
 */
namespace Cydalor.Core.Event
{
public class ScrollPageSelectedItemEvent : EventHelper<ScrollPageSelectedItemEvent>
{
	public tk2dUILayout item;
}
}
