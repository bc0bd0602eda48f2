// Stands in for DOTween: the Tween base shared by tweeners and sequences (delay, loops, ease, time
// scale, callbacks, kill and complete) and the Tweener that moves one value.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Holds only a part of DOTween's Ease values.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InCubic,
        OutCubic,
        OutExpo,
        InCirc,
        OutCirc,
        InBack,
        OutBack,
        OutBounce,
        Flash,
        OutFlash,
        InOutFlash
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public abstract class Tween
    {
        internal const float DefaultOvershoot = 1.70158f;

        public float timeScale = 1f;

        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = DefaultOvershoot;
        internal bool unscaled;
        internal TweenCallback onPlay;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        internal Sequence parent;
        internal bool started;
        internal bool completed;
        internal bool killed;
        private float elapsedDelay;
        private float position;

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        internal bool Dead
        {
            get { return killed || (parent != null && parent.Dead); }
        }

        // Reads the start values; false when the target is gone.
        internal abstract bool Startup();

        // Shows the given loop at the given time in it; false when the target is gone.
        internal abstract bool Apply(int loop, float time, bool callbacks);

        // Goes back to the start, as a restarting sequence does with what it holds.
        internal abstract void Rewind();

        // One frame of a tween that the global list drives.
        internal void Update(float dt)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                {
                    return;
                }
                dt = elapsedDelay - delay;
            }
            if (!Goto(position + dt, true) || completed)
            {
                Despawn();
            }
        }

        // Moves to the given time over all loops (the delay not counted); false when the target is gone.
        internal bool Goto(float to, bool callbacks)
        {
            if (!started)
            {
                started = true;
                if (!Startup())
                {
                    return false;
                }
                Fire(onPlay);
                if (Dead)
                {
                    return true;
                }
            }
            bool end = duration <= 0f || to >= FullDuration;
            int loop;
            float time;
            if (end)
            {
                loop = Math.Max(loops, 1) - 1;
                time = duration;
            }
            else
            {
                loop = (int)(to / duration);
                time = to - loop * duration;
                completed = false;
            }
            position = to;
            if (!Apply(loop, time, callbacks))
            {
                return false;
            }
            if (end && !completed && !Dead)
            {
                completed = true;
                Fire(onComplete);
            }
            return true;
        }

        internal void DoComplete(bool callbacks)
        {
            if (!killed && parent == null && loops >= 0)
            {
                elapsedDelay = delay;
                Goto(FullDuration, callbacks);
                Despawn();
            }
        }

        internal void DoKill(bool complete)
        {
            if (killed || parent != null)
            {
                return;
            }
            if (complete)
            {
                DoComplete(false);
            }
            Despawn();
        }

        internal void Despawn()
        {
            if (killed)
            {
                return;
            }
            killed = true;
            DOTween.Remove(this);
            DespawnNested();
            Fire(onKill);
        }

        internal virtual void DespawnNested()
        {
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            float u = t - 1f;
            switch (ease)
            {
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return u * u * u + 1f;
                case Ease.OutExpo:
                    return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1f - u * u);
                case Ease.InBack:
                    return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack:
                    return u * u * ((overshoot + 1f) * u + overshoot) + 1f;
                case Ease.OutBounce:
                    return Bounce(t);
                // Flash, OutFlash and InOutFlash land here and move linearly, unlike DOTween,
                // where they make the value flash back and forth.
                default:
                    return t;
            }
        }

        private static float Bounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly Action startup;
        private readonly Action<float> setter;

        // The setter gets the eased progress: 0 at the start value, 1 at the end value, beyond 1 for
        // incremental loops.
        private Tweener(object target, float duration, Action startup, Action<float> setter)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.setter = setter;
        }

        internal static Tweener Create(object target, float duration, Action startup, Action<float> setter)
        {
            return DOTween.Add(new Tweener(target, duration, startup, setter));
        }

        private bool TargetMissing()
        {
            return target == null || target is UnityEngine.Object o && UnityEngine.Object.IsNull(o);
        }

        internal override bool Startup()
        {
            if (TargetMissing())
            {
                return false;
            }
            startup();
            return true;
        }

        internal override bool Apply(int loop, float time, bool callbacks)
        {
            if (TargetMissing())
            {
                return false;
            }
            float t = duration > 0f ? time / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            float value = Evaluate(ease, t, overshoot);
            if (loopType == LoopType.Incremental)
            {
                value += loop;
            }
            setter(value);
            return true;
        }

        internal override void Rewind()
        {
            if (started && !TargetMissing())
            {
                setter(0f);
            }
            completed = false;
        }

        internal static float Lerp(float a, float b, float t)
        {
            return t == 1f ? b : a + (b - a) * t;
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return t == 1f ? b : a + (b - a) * t;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return t == 1f ? b : a + (b - a) * t;
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return t == 1f ? b : new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
        }

        internal static float Snap(float v, bool snapping)
        {
            return snapping ? (float)Math.Round(v) : v;
        }

        internal static Vector2 Snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v;
        }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
        }
    }
}
