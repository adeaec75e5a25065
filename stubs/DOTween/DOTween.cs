// Stand-in for DOTween's DOTween class: keeps the running tweens and steps them once a frame on the simulated clock (the engine calls Step).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        public static float timeScale = 1f;

        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            tweens.Add(sequence);
            return sequence;
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Play(null, () =>
            {
                int start = getter();
                return t => setter((int)Math.Round(start + (endValue - start) * (double)t));
            }, duration);
        }

        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return Play(null, () =>
            {
                long start = getter();
                return t => setter((long)Math.Round(start + (endValue - start) * (double)t));
            }, duration);
        }

        // Makes a tween on target: startup is run when the tween starts (after its delay), reads the
        // start value and gives the setter that takes the 0..1 position from start to end.
        internal static Tweener Play(object target, Func<Action<float>> startup, float duration)
        {
            Tweener tweener = new Tweener(target, startup, duration);
            tweens.Add(tweener);
            return tweener;
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static int Kill(object target, bool complete)
        {
            int killed = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.target != target || !t.active)
                {
                    continue;
                }
                if (complete)
                {
                    t.AdvanceTo(t.FullDuration);
                }
                t.active = false;
                tweens.Remove(t);
                killed++;
            }
            return killed;
        }

        // Called by the engine once a frame. Tweens made during this step begin in the next one.
        internal static void Step(float deltaTime)
        {
            float dt = deltaTime * timeScale;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                if (t.IsTargetDestroyed)
                {
                    t.active = false;
                    tweens.Remove(t);
                    continue;
                }
                bool done;
                try
                {
                    done = t.Advance(dt);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode does, an error inside a tween or its callbacks kills
                    // only that tween.
                    UnityEngine.Debug.LogError(e.ToString());
                    done = true;
                }
                if (done)
                {
                    t.active = false;
                    tweens.Remove(t);
                }
            }
        }

        // Called by the engine's Reset: every tween is dropped.
        internal static void Clear()
        {
            foreach (Tween t in tweens)
            {
                t.active = false;
            }
            tweens.Clear();
            timeScale = 1f;
        }
    }
}
