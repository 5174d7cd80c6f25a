/*
 * Three placements, Top, Bottom and Center, numbered zero to two.
 */
using UnityEngine;

namespace Prime31
{
	public enum GPGToastPlacement
	{
		Top = 0,
		Bottom = 1,
		Center = 2
	}
}
