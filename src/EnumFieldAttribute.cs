/*
 * Empty PropertyAttribute that only tags a field for a property drawer.
 */
using UnityEngine;

public class EnumFieldAttribute : PropertyAttribute
{
}
