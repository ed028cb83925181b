/*
 * Attribute holding a minimum and a maximum bound; it stores them and enforces nothing on its own.
 */
using System;
using UnityEngine;

public class MinMaxRangeAttribute : Attribute
{
	public float Min { get; private set; }
	public float Max { get; private set; }

	public MinMaxRangeAttribute (float min, float max) 
	{
		Min = min;
		Max = max;
	}
}
