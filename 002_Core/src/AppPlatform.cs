using System;

[Flags]
public enum AppPlatform
{
	Editor = 1 << 0,
	Android = 1 << 1,
	IOS = 1 << 2
}
