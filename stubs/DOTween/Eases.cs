// Stand-in for DOTween (DG.Tweening): frame-driven tweens for the game's code; no rendering.
using System;

namespace DG.Tweening
{
    // Standard easing curves over t in [0, 1].
    internal static class Eases
    {
        /// <summary>
        /// Fixed here. DOTween instead takes the overshoot a tween sets with SetEase, whose default
        /// is this value.
        /// </summary>
        const float Back = 1.70158f;
        const float BackInOut = Back * 1.525f;
        const float HalfPi = MathF.PI / 2f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - MathF.Cos(t * HalfPi);
                case Ease.OutSine: return MathF.Sin(t * HalfPi);
                case Ease.InOutSine: return (1f - MathF.Cos(MathF.PI * t)) / 2f;
                case Ease.InQuad: return In(t, 2);
                case Ease.Unset:
                case Ease.OutQuad: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.InCirc: return 1f - MathF.Sqrt(MathF.Max(0f, 1f - t * t));
                case Ease.OutCirc: return MathF.Sqrt(MathF.Max(0f, 1f - (t - 1f) * (t - 1f)));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1f - MathF.Sqrt(MathF.Max(0f, 1f - 4f * t * t))) / 2f
                        : (MathF.Sqrt(MathF.Max(0f, 1f - (2f - 2f * t) * (2f - 2f * t))) + 1f) / 2f;
                case Ease.InElastic: return 1f - OutElastic(1f - t);
                case Ease.OutElastic: return OutElastic(t);
                case Ease.InOutElastic: return t < 0.5f ? (1f - OutElastic(1f - 2f * t)) / 2f : (1f + OutElastic(2f * t - 1f)) / 2f;
                case Ease.InBack: return t * t * ((Back + 1f) * t - Back);
                case Ease.OutBack: return 1f - (1f - t) * (1f - t) * ((Back + 1f) * (1f - t) - Back);
                case Ease.InOutBack:
                    return t < 0.5f
                        ? (2f * t) * (2f * t) * ((BackInOut + 1f) * 2f * t - BackInOut) / 2f
                        : ((2f * t - 2f) * (2f * t - 2f) * ((BackInOut + 1f) * (2f * t - 2f) + BackInOut) + 2f) / 2f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                // Flash, InFlash, OutFlash, InOutFlash and INTERNAL_Custom fall through to linear
                // in this stub. In DOTween, the Flash eases flash and INTERNAL_Custom follows the
                // tween's custom curve.
                default: return t;
            }
        }

        static float In(float t, int power)
        {
            return MathF.Pow(t, power);
        }

        static float Out(float t, int power)
        {
            return 1f - MathF.Pow(1f - t, power);
        }

        static float InOut(float t, int power)
        {
            return t < 0.5f ? In(2f * t, power) / 2f : 1f - In(2f - 2f * t, power) / 2f;
        }

        static float OutElastic(float t)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }
            return MathF.Pow(2f, -10f * t) * MathF.Sin((10f * t - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
        }

        static float OutBounce(float t)
        {
            const float k = 7.5625f;
            const float d = 2.75f;
            if (t < 1f / d)
            {
                return k * t * t;
            }
            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return k * t * t + 0.984375f;
        }
    }
}
