// Stand-in for UnityEngine.Gradient: colour and alpha keys blended linearly over 0..1.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        // A new gradient is plain opaque white, as in Unity.
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = Sample(m_ColorKeys, k => k.time, k => k.color, Color.Lerp, Color.white, time);
            c.a = Sample(m_AlphaKeys, k => k.time, k => k.alpha, Mathf.Lerp, 1f, time);
            return c;
        }

        // The value at time between the two keys around it; the end keys' values outside them.
        static V Sample<K, V>(K[] keys, Func<K, float> timeOf, Func<K, V> valueOf, Func<V, V, float, V> lerp, V none, float time)
        {
            int n = keys.Length, i = 0;
            if (n == 0) return none;
            while (i < n && timeOf(keys[i]) < time) i++;
            if (i == 0) return valueOf(keys[0]);
            if (i == n) return valueOf(keys[n - 1]);
            return lerp(valueOf(keys[i - 1]), valueOf(keys[i]), Mathf.InverseLerp(timeOf(keys[i - 1]), timeOf(keys[i]), time));
        }
    }
}
