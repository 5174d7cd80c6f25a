using UnityEngine;

public static class Vector2Extensions
{
    //Returns the angle in the range [0, 360]
    public static float Angle(this Vector2 vec)
    {
        return MathUtils.NormalizeAngle360(Mathf.Rad2Deg * Mathf.Atan2(vec.x , vec.y));
    }
}
