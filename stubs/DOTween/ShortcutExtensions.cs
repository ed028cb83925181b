// Stand-in for DOTween (DG.Tweening): frame-driven tweens for the game's code; no rendering.
using System;
using UnityEngine;

namespace DG.Tweening
{
    // Each shortcut's target is the component, so DOKill/DORewind on it find the tween.
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweener.Create(target, () => target.localPosition,
                v => target.localPosition = snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v,
                endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Swings around the start scale, towards start + punch first, fading out and ending on the start.
        // vibrato is the number of swings; elasticity (0..1) scales the swings past the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int swings = Math.Max(1, vibrato);
            return Tweener.Create(target, () => target.localScale, v => target.localScale = v, punch, duration,
                (start, p, t) =>
                {
                    float s = MathF.Sin(t * swings * MathF.PI);
                    if (s < 0f)
                    {
                        s *= elasticity;
                    }
                    return start + p * (s * (1f - t));
                });
        }

        // LocalAxisAdd turns by endValue (Euler degrees) around the local axes; other modes take the shortest way.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // Only LocalAxisAdd changes the interpolation here, so FastBeyond360 and WorldAxisAdd
            // get the shortest-way slerp in this stub. DOTween differs: FastBeyond360 can turn
            // past 360 degrees, and WorldAxisAdd adds the rotation around world axes.
            Func<Quaternion, Quaternion, float, Quaternion> lerp = Quaternion.SlerpUnclamped;
            if (mode == RotateMode.LocalAxisAdd)
            {
                lerp = (start, end, t) => start * Quaternion.Euler(endValue * t);
            }
            return Tweener.Create(target, () => target.localRotation, q => target.localRotation = q, Quaternion.Euler(endValue), duration, lerp);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Tweener.Create(target, () => target.rotation, q => target.rotation = q, endValue, duration, Quaternion.SlerpUnclamped);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Tweener.Create(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, Quaternion.SlerpUnclamped);
        }

        public static void DOKill(this Component target, bool complete = false)
        {
            DOTween.ForTarget(target, t => t.Kill(complete));
        }

        // Puts this object's tweens back at their start values and pauses them.
        public static void DORewind(this Component target)
        {
            DOTween.ForTarget(target, t => (t as Tweener)?.Rewind());
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweener.Create(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Vector2.LerpUnclamped);
        }

        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweener.Create(target, () => target.anchorMin, v => target.anchorMin = v, endValue, duration, Vector2.LerpUnclamped);
        }

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweener.Create(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration, Vector2.LerpUnclamped);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweener.Create(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Vector2.LerpUnclamped);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.alpha, a => target.alpha = a, endValue, duration, (a, b, t) => a + (b - a) * t);
        }
    }
}
