// Stands in for DOTween: the DOTween class, which keeps the running tweens and advances them once a
// frame from the engine's frame loop.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static float timeScale = 1f;

        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            FrameLoop.tweenUpdate = Update;
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                // Only the target is compared, by reference, whereas DOTween also kills tweens
                // whose id equals the argument.
                if (!t.killed && ReferenceEquals(t.target, targetOrId))
                {
                    t.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        public static int CompleteAll(bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.killed && t.loops >= 0)
                {
                    t.DoComplete(withCallbacks);
                    count++;
                }
            }
            return count;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        // Tweens made during this update start on the next one.
        private static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.killed && t.parent == null)
                {
                    t.Update((t.unscaled ? unscaledDeltaTime : deltaTime) * timeScale * t.timeScale);
                }
            }
        }
    }
}
