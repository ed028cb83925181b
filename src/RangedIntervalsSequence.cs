using System.Collections.Generic;

/// <summary>
/// Maps [fromMin, fromMax] linearly onto [toMin, toMax].
/// </summary>
public class RangedInterval
{
	public int fromMin, fromMax, toMin, toMax;

	public RangedInterval(int fromMin, int fromMax, int toMin, int toMax)
	{
		this.fromMin = fromMin;
		this.fromMax = fromMax;
		this.toMin = toMin;
		this.toMax = toMax;
	}

	public float Map(int value)
	{
		return fromMax == fromMin ? toMax : MathOps.GetValueInDifferentRange(value, fromMin, fromMax, toMin, toMax);
	}
}

/// <summary>
/// Consecutive intervals that map a value piecewise, e.g. a score onto star positions of a bar.
/// A value past the last interval goes on along the last one.
/// </summary>
public class RangedIntervalsSequence
{
	List<RangedInterval> intervals = new List<RangedInterval>();

	public void AddRangeDescription(RangedInterval interval)
	{
		intervals.Add(interval);
	}

	public float GetNewCombinedValue(int value)
	{
		for (int i = 0; i < intervals.Count - 1; i++)
		{
			if (value < intervals[i].fromMax)
			{
				return intervals[i].Map(value);
			}
		}
		return intervals[intervals.Count - 1].Map(value);
	}

	/// <summary>
	/// The combined value as a fraction of the whole target range, 0 at the first interval's start
	/// and 1 at the last one's end.
	/// </summary>
	public float GetNewCombinedNormalizedValue(int value)
	{
		int start = intervals[0].toMin, end = intervals[intervals.Count - 1].toMax;
		return end == start ? 1f : (GetNewCombinedValue(value) - start) / (end - start);
	}
}
