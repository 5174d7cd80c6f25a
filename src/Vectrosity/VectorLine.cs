/*
 * Line option enums whose members take their declaration position as value, starting at zero.
 */
using UnityEngine;


namespace Vectrosity
{
	public enum EndCap {Front, Both, Mirror, Back, None}
	public enum Joins {Fill, Weld, None}
	public enum LineType {Continuous, Discrete}
	public enum Brightness {Fog, None}
	public enum Visibility {Dynamic, Static, Always, None}
}
