// DOTween stand-in: a small working replacement with the tweens the game makes, advanced by the engine stand-in's
// frame loop. Easing is linear.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float Duration;
        internal float Elapsed;
        internal float Delay;
        internal bool IgnoreTimeScale;
        internal bool Killed;
        internal TweenCallback Completed;
        internal object Target;

        /// <summary>Moves the tween to time t (from its start); returns true when it has ended.</summary>
        internal bool Goto(float t)
        {
            if (Killed)
                return true;
            if (Target is UnityEngine.Object o && o == null)
            {
                Killed = true;
                return true;
            }
            Elapsed = t;
            float local = t - Delay;
            if (local < 0)
                return false;
            // Progress is applied linearly here, while DOTween's default ease is OutQuad, so
            // values between start and end differ from the library's.
            Apply(Duration <= 0 ? 1 : Mathf.Clamp01(local / Duration), local);
            if (local < Duration)
                return false;
            Killed = true;
            Completed?.Invoke();
            return true;
        }

        internal abstract void Apply(float k, float local);
        internal float Total => Delay + Duration;
    }

    public class Tweener : Tween
    {
        private readonly Action<float> _setter;

        internal Tweener(float duration, Action<float> setter)
        {
            Duration = duration;
            _setter = setter;
        }

        internal override void Apply(float k, float local) => _setter?.Invoke(k);
    }

    /// <summary>Tweens that start at their place on the sequence's timeline; each takes its start value when it starts.</summary>
    public class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _items = new List<(float, Tween)>();
        private float _lastStart;

        internal Sequence() { }

        internal void Add(float at, Tween t)
        {
            DOTween.Remove(t);
            _items.Add((at, t));
            Duration = Math.Max(Duration, at + t.Total);
        }

        public Sequence Append(Tween t)
        {
            _lastStart = Duration;
            Add(Duration, t);
            return this;
        }

        public Sequence Join(Tween t)
        {
            Add(_lastStart, t);
            return this;
        }

        internal override void Apply(float k, float local)
        {
            foreach (var (at, tween) in _items)
                if (local >= at && !tween.Killed)
                    tween.Goto(local - at);
        }

        internal void KillItems()
        {
            foreach (var (_, tween) in _items)
                tween.Killed = true;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        public static void KillAll(bool complete = false)
        {
            foreach (var t in _tweens.ToList())
                t.Kill(complete);
            _tweens.Clear();
        }

        public static int Kill(object target, bool complete = false)
        {
            var found = _tweens.Where(t => Equals(t.Target, target)).ToList();
            found.ForEach(t => t.Kill(complete));
            return found.Count;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            _tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t) => _tweens.Remove(t);

        /// <summary>Called by the engine stand-in once a frame.</summary>
        public static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in _tweens.ToList())
                if (!t.Killed)
                    t.Goto(t.Elapsed + (t.IgnoreTimeScale ? unscaledDeltaTime : deltaTime));
            _tweens.RemoveAll(t => t.Killed);
        }

        internal static Tweener To(object target, float duration, Action<float> setter) =>
            Add(new Tweener(duration, setter) { Target = target });

        /// <summary>A tween from the value the property has when it starts to the end value.</summary>
        internal static Tweener To<T>(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            bool started = false;
            T from = default;
            return To(target, duration, k =>
            {
                if (!started)
                {
                    started = true;
                    from = getter();
                }
                setter(lerp(from, end, k));
            });
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            DOTween.Add(new Tweener(0, null) { Delay = delay, Completed = callback, IgnoreTimeScale = ignoreTimeScale });

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            DOTween.To(null, duration, k => onVirtualUpdate(from + (to - from) * k));
    }

    public delegate void TweenCallback<in T>(T value);

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.Completed = action;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.IgnoreTimeScale = isIndependentUpdate;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.Target = target;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Does nothing in this stub; DOTween's Play resumes a paused tween, and tweens here cannot
        /// be paused.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween => t;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.Killed)
                return;
            if (complete)
                t.Goto(t.Total);
            t.Killed = true;
            (t as Sequence)?.KillItems();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Graphic g, Color end, float duration) =>
            DOTween.To(g, () => g.color, c => g.color = c, end, duration, Color.Lerp);

        public static Tweener DOFade(this CanvasGroup g, float end, float duration) =>
            DOTween.To(g, () => g.alpha, a => g.alpha = a, end, duration, Mathf.Lerp);

        /// <summary>
        /// The snapping argument is ignored here, while DOTween rounds the values to whole numbers
        /// when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            DOTween.To(t, () => t.position, p => t.position = p, end, duration, Vector3.Lerp);

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            DOTween.To(t, () => t.localPosition, p => t.localPosition = p, end, duration, Vector3.Lerp);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            DOTween.To(t, () => t.localScale, s => t.localScale = s, end, duration, Vector3.Lerp);

        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(Vector3.one * end, duration);
    }
}
