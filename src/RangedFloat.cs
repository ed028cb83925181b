/*
 * Serializable minimum and maximum pair; each read of RangedValue draws a fresh random float
 * between them.
 */
using System;
using UnityEngine;

[Serializable]
public struct RangedFloat
{
    public float minValue;
    public float maxValue;

    public float RangedValue
    {
        get
        {
            return UnityEngine.Random.Range(minValue, maxValue);
        }
    }
}
