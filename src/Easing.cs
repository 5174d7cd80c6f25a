public static class Easing
{
	const float kBack = 1.70158f;

	// Value between start and end after time of duration; exactly end once time reaches duration.
	public static float Ease(float start, float end, float duration, float time, EaseType type)
	{
		if (time >= duration)
		{
			return end;
		}

		float t = time / duration;
		float f;
		switch (type)
		{
		case EaseType.QuadraticOut:
			f = t * (2f - t);
			break;
		case EaseType.QuadraticInOut:
			f = t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			break;
		case EaseType.BackIn:
			f = t * t * ((kBack + 1f) * t - kBack);
			break;
		case EaseType.BackOut:
			t -= 1f;
			f = t * t * ((kBack + 1f) * t + kBack) + 1f;
			break;
		default:
			f = t;
			break;
		}
		return start + (end - start) * f;
	}
}
