public static class MathUtils
{
	// The same angle in degrees, wrapped into 0..360.
	public static float NormalizeAngle360(float degrees)
	{
		degrees %= 360f;
		return degrees < 0f ? degrees + 360f : degrees;
	}
}
