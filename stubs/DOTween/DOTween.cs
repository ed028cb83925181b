// Stand-in for DOTween (DG.Tweening): frame-driven tweens for the game's code; no rendering.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    // Order and values as DOTween's, because Unity stores serialized enums as ints.
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
        {
            return Tweener.Create(null, getter, setter, endValue, duration, Vector2.LerpUnclamped);
        }

        // Called once per frame by UnityEngine.PlayerLoop, after Update and before LateUpdate.
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            // Tweens created during this pass (e.g. in a callback) wait for the next frame.
            int count = tweens.Count;
            for (int i = 0; i < count; i++)
            {
                Tween t = tweens[i];
                if (t.active && !t.nested)
                {
                    t.Update(deltaTime);
                }
            }
            tweens.RemoveAll(t => !t.active || t.nested);
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        // Runs action on the live top-level tweens whose target is this object.
        internal static void ForTarget(object target, Action<Tween> action)
        {
            int count = tweens.Count;
            for (int i = 0; i < count; i++)
            {
                Tween t = tweens[i];
                if (t.active && !t.nested && t.target == target)
                {
                    action(t);
                }
            }
        }
    }
}
