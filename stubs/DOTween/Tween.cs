// Stand-in for DOTween's Tween, Tweener and Sequence: a tween steps on the simulated clock from its start value to its end value (linearly), then runs OnComplete.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal bool active = true;

        // The time this tween has run, its delay included.
        private float position;
        private bool started;

        // The time this tween takes inside a sequence: its delay and its loops.
        internal float FullDuration
        {
            get { return delay + duration * Math.Max(1, loops); }
        }

        internal bool IsTargetDestroyed
        {
            get
            {
                UnityEngine.Object unity_target = target as UnityEngine.Object;
                return (object)unity_target != null && unity_target == null;
            }
        }

        // Moves the tween on by dt seconds; true once it has completed.
        internal bool Advance(float dt)
        {
            return AdvanceTo(position + dt);
        }

        internal bool AdvanceTo(float to)
        {
            float previous = Math.Max(0f, position - delay);
            position = to;
            if (position < delay)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            float total = duration * Math.Max(1, loops);
            float time = position - delay;
            bool done = loops >= 0 && time >= total;
            Goto(previous, done ? total : time, done);
            if (onUpdate != null)
            {
                onUpdate();
            }
            if (done && onComplete != null)
            {
                onComplete();
            }
            return done;
        }

        // Position of this loop as a 0..1 fraction of the way from start to end (yoyo loops go back).
        protected float Position(float time, bool done)
        {
            if (duration <= 0f)
            {
                return 1f;
            }
            int loop = (int)(time / duration);
            float t = time / duration - loop;
            if (done)
            {
                loop = Math.Max(1, loops) - 1;
                t = 1f;
            }
            return loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - t : t;
        }

        protected virtual void Startup()
        {
        }

        protected abstract void Goto(float previous, float time, bool done);
    }

    public class Tweener : Tween
    {
        private readonly Func<Action<float>> startup;
        private Action<float> apply;

        internal Tweener(object target, Func<Action<float>> startup, float duration)
        {
            this.target = target;
            this.startup = startup;
            this.duration = duration;
        }

        protected override void Startup()
        {
            apply = startup();
        }

        protected override void Goto(float previous, float time, bool done)
        {
            apply(Position(time, done));
        }
    }

    public sealed class Sequence : Tween
    {
        private class Part
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Part> parts = new List<Part>();
        private float last_append_at;

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            last_append_at = duration;
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(last_append_at, t);
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            foreach (Part part in parts)
            {
                part.at += interval;
            }
            last_append_at += interval;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            parts.Add(new Part { at = duration, callback = callback });
            return this;
        }

        private Sequence Insert(float at, Tween t)
        {
            DOTween.Remove(t);
            parts.Add(new Part { at = at, tween = t });
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        /// <summary>
        /// Unlike DOTween, which replays a looped sequence's tweens and callbacks on every loop
        /// (backwards on a yoyo loop), this stub runs each part only once: time counts from the
        /// sequence's start across all its loops, and a part marked done is skipped from then on.
        /// </summary>
        protected override void Goto(float previous, float time, bool done)
        {
            foreach (Part part in parts)
            {
                if (part.done || time < part.at)
                {
                    continue;
                }
                if (part.callback != null)
                {
                    part.done = true;
                    part.callback();
                }
                else if (!part.tween.active || part.tween.IsTargetDestroyed)
                {
                    part.done = true;
                }
                else
                {
                    float local = time - part.at;
                    part.done = part.tween.AdvanceTo(done ? Math.Max(local, part.tween.FullDuration) : local);
                }
            }
        }
    }
}
