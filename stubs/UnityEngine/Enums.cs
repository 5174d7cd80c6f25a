// Stands in for the Unity engine: the enums the game names.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Each enum defines only a few of Unity's members.
    /// </summary>
    public enum KeyCode { Escape = 27 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    [Flags] public enum EventModifiers { None = 0, CapsLock = 32 }
    public enum CameraClearFlags { SolidColor = 2 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum DeviceType { Desktop = 3 }
    public enum NPOTSupport { None = 0 }
}
