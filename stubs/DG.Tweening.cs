// Stand-in for DOTween (DG.Tweening): the shortcuts the scripts call (DOScale, DOColor, DOPunchPosition,
// DOShakePosition). Each tween starts on the next frame, moves its value over its duration in scaled time (a
// duration of 0 sets the end value on that first step) and stops early when its target is destroyed. Punch and
// shake move localPosition by an offset that returns to zero, so the object ends where it began. The tweens are
// stepped by a hidden runner behaviour on a "[DOTween]" object, made again when it was destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float elapsed;
        internal bool started;
        internal Action onStart;
        internal Action<float> onUpdate;
    }

    public class Tweener : Tween
    {
    }

    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner runner;
        private static readonly List<Tween> tweens = new List<Tween>();
        private static readonly System.Random random = new System.Random(1);

        internal static Tweener Add(UnityEngine.Object target, float duration, Action onStart, Action<float> onUpdate)
        {
            if (runner == null)
            {
                tweens.Clear();
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            var tween = new Tweener
            {
                target = target,
                duration = duration,
                onStart = onStart,
                onUpdate = onUpdate
            };
            tweens.Add(tween);
            return tween;
        }

        internal static float RandomAngle()
        {
            return (float) (random.NextDouble() * 2 * Math.PI);
        }

        private void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                if (!tween.started)
                {
                    tween.started = true;
                    tween.onStart();
                }
                tween.elapsed += Time.deltaTime;
                var t = tween.duration <= 0 ? 1f : Math.Min(1f, tween.elapsed / tween.duration);
                tween.onUpdate(t);
                if (t >= 1f)
                    tweens.Remove(tween);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            return TweenRunner.Add(target, duration,
                () => start = target.localScale,
                t => target.localScale = Vector3.Lerp(start, endValue, OutQuad(t)));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            var start = Color.white;
            return TweenRunner.Add(target, duration,
                () => start = target.color,
                t => target.color = Color.Lerp(start, endValue, OutQuad(t)));
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10,
            float elasticity = 1, bool snapping = false)
        {
            return Offset(target, duration, t =>
            {
                var wave = (float) Math.Sin(Math.PI * vibrato * t);
                if (wave < 0)
                    wave *= elasticity;
                return punch * (wave * (1 - t));
            });
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1,
            int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Offset(target, duration, t =>
            {
                if (t >= 1f)
                    return Vector3.zero;
                var amount = fadeOut ? strength * (1 - t) : strength;
                var angle = TweenRunner.RandomAngle();
                return new Vector3((float) Math.Cos(angle) * amount, (float) Math.Sin(angle) * amount, 0);
            });
        }

        // Moves localPosition by offset(t) from where the tween began; offset(1) is zero. When other code moved the
        // object meanwhile, the offset is kept on top of that move.
        private static Tweener Offset(Transform target, float duration, Func<float, Vector3> offset)
        {
            var origin = Vector3.zero;
            var written = Vector3.zero;
            var last = Vector3.zero;
            return TweenRunner.Add(target, duration, () => origin = written = target.localPosition, t =>
            {
                var next = t >= 1f ? Vector3.zero : offset(t);
                var p = target.localPosition;
                if (!p.Equals(written))
                    origin = p - last;
                written = next.Equals(Vector3.zero) ? origin : origin + next;
                target.localPosition = written;
                last = next;
            });
        }

        private static float OutQuad(float t)
        {
            return t * (2 - t);
        }
    }
}
