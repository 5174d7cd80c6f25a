// Stands in for the Unity engine: inspector and serialization attributes (no inspector here).
using System;

namespace UnityEngine
{
    public abstract class PropertyAttribute : Attribute { }
    public class HideInInspector : Attribute { }
    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }
    public sealed class SerializeField : Attribute { }
}
