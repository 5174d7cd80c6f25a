/*
 * Event carrying the tk2dUILayout item that was deselected on a scroll page.
 */
namespace Cydalor.Core.Event
{
public class ScrollPageDeselectedItemEvent : EventHelper<ScrollPageDeselectedItemEvent>
{
	public tk2dUILayout item;
}
}
