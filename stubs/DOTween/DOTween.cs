// Stand-in for DOTween (DG.Tweening): a tween moves a value over its duration, a step of Unity's player loop
// at a time, and calls OnComplete at its end.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        internal TweenerCore(float duration, Action<float> apply) : base(duration, apply) { }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        internal readonly float duration;
        internal readonly Action<float> apply;   // sets the value at a point from 0 to 1 of the tween
        internal float elapsed, from;
        internal bool killed;
        internal TweenCallback onComplete;

        internal Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
            running.Add(this);
        }

        internal static void StepAll(float deltaTime)
        {
            foreach (var tween in running.ToArray())
            {
                if (!tween.killed)
                {
                    tween.elapsed = Math.Min(tween.elapsed + deltaTime, tween.duration);
                    // Values move linearly in this stub; DOTween eases by default with OutQuad, so
                    // values partway through differ while start and end match.
                    tween.apply?.Invoke(tween.duration > 0 ? tween.elapsed / tween.duration : 1);
                    if (tween.elapsed < tween.duration) continue;
                    tween.killed = true;
                    tween.onComplete?.Invoke();
                }
                running.Remove(tween);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(float duration, Action<float> apply) : base(duration, apply) { }

        internal static TweenerCore<float, float, FloatOptions> To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            TweenerCore<float, float, FloatOptions> tweener = null;
            tweener = new TweenerCore<float, float, FloatOptions>(duration, t => setter(tweener.from + (endValue - tweener.from) * t)) { from = getter() };
            return tweener;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween tween)
        {
            if (tween != null) tween.killed = true;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static Tweener From(this Tweener tweener, float fromValue)
        {
            tweener.from = fromValue;
            tweener.apply(0);
            return tweener;
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration) =>
            Tweener.To(() => target.value, v => target.value = v, endValue, duration);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            Tweener.To(() => target.fillAmount, v => target.fillAmount = v, endValue, duration);

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            Tweener.To(() => target.color.a, v => target.color.a = v, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localScale;
            // The start scale is read when the tween is made; DOTween reads it when the tween
            // starts, on its first update.
            return new Tweener(duration, t => target.localScale = start + (endValue - start) * t);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback) => new Tween(delay, null).OnComplete(callback);
    }
}
