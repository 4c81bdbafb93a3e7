// Stand-in for the DOTween package (DG.Tweening): tweens stepped on game time in the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<T>();
    public delegate void DOSetter<T>(T x);
}
namespace DG.Tweening.Plugins.Core.PathCore { public struct ControlPoint { } }
namespace DG.Tweening.Plugins.Options { public struct FloatOptions { } }

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, OutQuad, OutCubic }

    public class Tween
    {
        public TweenCallback onComplete;
        internal Ease ease = Ease.OutQuad;
        internal UnityEngine.Object target;
        internal bool killed;
        internal float duration, elapsed;
        internal Func<Action<float>> start; // reads the start value, returns the setter of progress 0..1
        Action<float> apply;

        // True when the tween is over (done, killed, or its target is gone).
        internal bool Step(float dt)
        {
            if (killed || target is not null && target == null) return true;
            try
            {
                apply ??= start();
                elapsed += dt;
                float p = duration <= 0 ? 1 : Math.Min(1f, elapsed / duration);
                apply(p >= 1 ? 1 : ease == Ease.Linear ? p : 1 - MathF.Pow(1 - p, ease == Ease.OutCubic ? 3 : 2));
                if (p < 1) return false;
            }
            catch (Exception) { return true; }
            try { onComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new();

        static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray()) if (t.Step(dt)) tweens.Remove(t);
        }

        internal static Tweener Run<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            var tw = new Tweener { target = target, duration = duration, start = () => { T a = get(); return p => set(p >= 1 ? end : lerp(a, end, p)); } };
            tweens.Add(tw);
            EngineHost.LateTick -= Tick; // exactly one subscription, even after the host cleared its hooks
            EngineHost.LateTick += Tick;
            return tw;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Run(null, () => getter(), x => setter(x), endValue, duration, (a, b, p) => a + (b - a) * p);
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Run(target, () => target.alpha, x => target.alpha = x, endValue, duration, (a, b, p) => a + (b - a) * p);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Run(target, () => target.localScale, v => target.localScale = v, endValue, duration, (a, b, p) => a + (b - a) * p);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Run(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, (a, b, p) => a + (b - a) * p);
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.Run(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, (a, b, p) => a + (b - a) * p);

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        /// <summary>
        /// A target that is not a UnityEngine.Object is stored as null here, whereas DOTween keeps
        /// any object as the tween's target.
        /// </summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target as UnityEngine.Object; return t; }
        // Kills the running tweens of that target without completing them; returns how many.
        public static int DOKill(this Component target)
        {
            var running = DOTween.tweens.FindAll(t => !t.killed && ReferenceEquals(t.target, target));
            running.ForEach(t => t.killed = true);
            return running.Count;
        }
    }
}
