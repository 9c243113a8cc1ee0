// Stand-in for DOTween (DG.Tweening): float/int tweens advanced on the frame loop by a hidden GameObject, with delay, loops, callbacks and Kill.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static DOTweenComponent runner;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t)));
        }

        /// <summary>Kills the tween passed as targetOrId (the way the game calls it); returns how many were killed.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId is Tween t && t.alive)
            {
                t.Stop(complete);
                return 1;
            }
            return 0;
        }

        static Tweener Add(Tweener t)
        {
            // the hidden runner is re-created when a new scene (FrameLoop.Reset) destroyed it
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            active.Add(t);
            return t;
        }

        internal static void Update()
        {
            foreach (var t in active.ToArray())
            {
                if (!t.alive) continue;
                try
                {
                    t.Advance(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    t.alive = false;
                    Debug.LogException(e);
                }
            }
            active.RemoveAll(t => !t.alive);
        }

        /// <summary>The runner went away with its scene: its tweens die with it, without callbacks.</summary>
        internal static void Clear(DOTweenComponent from)
        {
            if (!ReferenceEquals(from, runner)) return;
            foreach (var t in active) t.alive = false;
            active.Clear();
        }
    }

    sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(); }
        void OnDestroy() { DOTween.Clear(this); }
    }

    public abstract class Tween
    {
        internal float delay, duration, elapsed;
        internal int loops = 1, completedLoops;
        internal bool independentUpdate, started, alive = true;
        internal TweenCallback onStart, onStepComplete, onComplete;

        /// <summary>Reads the start value (once, after the delay).</summary>
        internal abstract void Begin();
        /// <summary>Sets the value at position t (0..1) of one loop; t = 1 sets the exact end value.</summary>
        internal abstract void Apply(float t);

        internal void Advance(float dt)
        {
            if (!started)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                started = true;
                Begin();
                onStart?.Invoke();
                if (!alive) return;
            }
            elapsed += dt;
            // at most one loop per frame when the loop takes no time
            while (elapsed >= duration)
            {
                Apply(1f);
                completedLoops++;
                onStepComplete?.Invoke();
                if (!alive) return;
                if (loops >= 0 && completedLoops >= loops)
                {
                    alive = false;
                    onComplete?.Invoke();
                    return;
                }
                if (duration <= 0) { elapsed = 0; return; }
                elapsed -= duration;
            }
            Apply(elapsed / duration);
        }

        internal void Stop(bool complete)
        {
            if (!alive) return;
            alive = false;
            if (complete && loops >= 0)
            {
                Apply(1f);
                onComplete?.Invoke();
            }
        }
    }

    public abstract class Tweener : Tween { }

    sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly T endValue;
        readonly Func<T, T, float, T> lerp;
        T startValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Begin() { startValue = getter(); }

        internal override void Apply(float t)
        {
            // DOTween's default ease is OutQuad
            setter(t >= 1f ? endValue : lerp(startValue, endValue, t * (2f - t)));
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; complete = true first sets the end value and fires OnComplete (not for infinite loops, as DOTween).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            t.Stop(complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>Number of loops, -1 = infinite; each loop restarts from the start value.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? -1 : Math.Max(1, loops); return t; }
        /// <summary>true: advance by Time.unscaledDeltaTime (ignores Time.timeScale).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
