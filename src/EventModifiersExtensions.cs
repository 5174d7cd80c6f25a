using UnityEngine;

public static class EventModifiersExtensions
{
    public static bool AnyDown(this EventModifiers modifiers)
    {
        return AnyDown(modifiers, false);
    }
    
    public static bool AnyDown(this EventModifiers modifiers, bool includingCapsLock)
    {
        //We almost always want to ignore caps lock. It's easy to accidentaly have it on (thereby preventing
        //shortcuts from working) and we almost never need to access caps lock for our shortcut handling.
        //However, there are cases where we do and we can therefore set this off (disallow included caps lock).
        if (!includingCapsLock && (modifiers == EventModifiers.CapsLock))
        {
            return false;
        }
        else
        {
            return (modifiers != EventModifiers.None);
        }
    }
}
