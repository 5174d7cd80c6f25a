/*
 * Target platforms as combinable bit flags; Android is the only value.
 */
using System;

[Flags]
public enum AppPlatform
{
	Android = 1
}
