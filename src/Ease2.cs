/// <summary>
/// Easing functions: t is the elapsed time of d, b the start value and c the change.
/// </summary>
public static class Ease2
{
	public static float CUBIC_OUT(float t, float d, float b, float c)
	{
		t = t / d - 1f;
		return c * (t * t * t + 1f) + b;
	}
}
