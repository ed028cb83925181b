// Stand-in for DOTween (DG.Tweening): frame-driven tweens for the game's code; no rendering.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal const float Eps = 0.0001f;

        internal object target;
        internal float duration, delay, delayElapsed, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal Action onComplete;
        internal bool active = true, playing = true, started, completed, nested;

        internal Tween()
        {
        }

        public void Kill(bool complete = false)
        {
            if (!active || nested)
            {
                return;
            }
            if (complete && loops >= 0 && !completed)
            {
                delayElapsed = delay;
                Goto(float.MaxValue);
            }
            active = false;
        }

        internal bool TargetDestroyed
        {
            get { return target is UnityEngine.Object o && o == null; }
        }

        internal void Update(float dt)
        {
            if (!playing)
            {
                return;
            }
            if (TargetDestroyed)
            {
                // Safe mode: a tween on a destroyed object dies silently.
                active = false;
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay)
                {
                    return;
                }
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            Goto(elapsed + dt);
        }

        // Called by a parent sequence; t is the time since this tween's place in it.
        internal void GotoNested(float t)
        {
            if (t + Eps >= delay)
            {
                Goto(Math.Max(0f, t - delay));
            }
        }

        // time: seconds since the end of the delay, across all loops.
        internal void Goto(float time)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            int n = loops < 0 ? -1 : Math.Max(loops, 1);
            bool done = duration <= 0f || (n > 0 && time + Eps >= duration * n);
            int cycle;
            float cycleTime;
            if (done)
            {
                n = Math.Max(n, 1);
                cycle = n - 1;
                cycleTime = duration;
                time = duration * n;
            }
            else
            {
                cycle = (int)(time / duration);
                cycleTime = time - cycle * duration;
            }
            elapsed = time;
            Render(cycle, cycleTime);
            if (!done || !active)
            {
                return;
            }
            completed = true;
            if (!nested)
            {
                active = false;
            }
            if (onComplete != null)
            {
                PlayerLoop.Guard(onComplete);
            }
        }

        internal virtual void Startup()
        {
        }

        internal abstract void Render(int cycle, float cycleTime);

        // Back to the start of the tween, for a parent sequence's next loop.
        internal virtual void ResetNested()
        {
            completed = false;
            elapsed = 0f;
        }
    }

    public class Tweener : Tween
    {
        Action startup;
        Action<float> apply;

        internal Tweener()
        {
        }

        internal static Tweener Create<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            Tweener t = new Tweener();
            t.target = target;
            t.duration = duration;
            t.startup = () => start = get();
            t.apply = e => set(lerp(start, end, e));
            return DOTween.Add(t);
        }

        internal override void Startup()
        {
            if (!TargetDestroyed)
            {
                startup();
            }
        }

        internal override void Render(int cycle, float cycleTime)
        {
            if (TargetDestroyed)
            {
                return;
            }
            float p = duration > 0f ? cycleTime / duration : 1f;
            if (loopType == LoopType.Yoyo && cycle % 2 == 1)
            {
                p = 1f - p;
            }
            apply(curve != null ? curve.Evaluate(p) : Eases.Evaluate(ease, p));
        }

        internal override void ResetNested()
        {
            base.ResetNested();
            if (started && !TargetDestroyed)
            {
                apply(0f);
            }
        }

        // Puts the target back at the start value and pauses, as DOTween's Rewind does.
        internal void Rewind()
        {
            ResetNested();
            delayElapsed = 0f;
            playing = false;
        }
    }

    // Loops of a sequence always restart (no src code yoyos one); the sequence's own time is linear.
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float time;
            public Tween tween;
            public Action callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        int lastCycle;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            t.nested = true;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            items.Add(new Item { time = duration, tween = t });
            duration += t.delay + t.duration * Math.Max(t.loops, 1);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(Action callback)
        {
            items.Add(new Item { time = duration, callback = callback });
            return this;
        }

        /// <summary>
        /// The sequence's own ease, curve and loop type are never applied here, because cycleTime
        /// drives the nested items linearly and every loop restarts. DOTween differs: it eases a
        /// sequence set with SetEase and plays a sequence's LoopType.Yoyo loops backwards.
        /// </summary>
        internal override void Render(int cycle, float cycleTime)
        {
            if (cycle != lastCycle)
            {
                // Finish the previous loop, then rewind the nested tweens (last first) for the new one.
                Play(duration);
                if (!active)
                {
                    return;
                }
                ResetItems();
                lastCycle = cycle;
            }
            Play(cycleTime);
        }

        void Play(float cycleTime)
        {
            for (int i = 0; i < items.Count && active; i++)
            {
                Item it = items[i];
                if (cycleTime + Eps < it.time)
                {
                    continue;
                }
                if (it.callback != null)
                {
                    if (!it.fired)
                    {
                        it.fired = true;
                        PlayerLoop.Guard(it.callback);
                    }
                }
                else if (!it.tween.completed)
                {
                    it.tween.GotoNested(cycleTime - it.time);
                }
            }
        }

        void ResetItems()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].fired = false;
                if (items[i].tween != null)
                {
                    items[i].tween.ResetNested();
                }
            }
        }

        internal override void ResetNested()
        {
            base.ResetNested();
            ResetItems();
            lastCycle = 0;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.curve = null;
            return t;
        }

        // The curve is evaluated with the normalized time of the loop.
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
        {
            t.curve = curve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        // loops = -1 loops forever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
