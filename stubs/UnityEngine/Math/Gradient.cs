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

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set
            {
                m_ColorKeys = (GradientColorKey[])value.Clone();
                Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set
            {
                m_AlphaKeys = (GradientAlphaKey[])value.Clone();
                Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && m_ColorKeys[i].time < time)
                {
                    i++;
                }
                if (i == 0)
                {
                    c = m_ColorKeys[0].color;
                }
                else if (i == n)
                {
                    c = m_ColorKeys[n - 1].color;
                }
                else
                {
                    GradientColorKey k0 = m_ColorKeys[i - 1];
                    GradientColorKey k1 = m_ColorKeys[i];
                    c = Color.Lerp(k0.color, k1.color, Mathf.InverseLerp(k0.time, k1.time, time));
                }
            }
            float alpha = 1f;
            n = m_AlphaKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && m_AlphaKeys[i].time < time)
                {
                    i++;
                }
                if (i == 0)
                {
                    alpha = m_AlphaKeys[0].alpha;
                }
                else if (i == n)
                {
                    alpha = m_AlphaKeys[n - 1].alpha;
                }
                else
                {
                    GradientAlphaKey k0 = m_AlphaKeys[i - 1];
                    GradientAlphaKey k1 = m_AlphaKeys[i];
                    alpha = Mathf.Lerp(k0.alpha, k1.alpha, Mathf.InverseLerp(k0.time, k1.time, time));
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
