// Stands in for DOTween: the Transform shortcuts (move, scale, rotate, path, shakes) and DOKill. Each
// reads its start value when it starts playing.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode
    {
        /// <summary>
        /// Only two rotate modes exist here; DOTween also has FastBeyond360 and WorldAxisAdd.
        /// </summary>
        Fast,
        LocalAxisAdd
    }

    public enum PathType
    {
        /// <summary>
        /// Only straight segments exist here; DOTween also offers curved paths such as CatmullRom.
        /// </summary>
        Linear
    }

    public enum PathMode
    {
        /// <summary>
        /// DOTween also offers Ignore, TopDown2D and Sideways2D; only Full3D exists here.
        /// </summary>
        Full3D
    }

    public static class ShortcutExtensions
    {
        private static readonly System.Random random = new System.Random();

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return Tweener.Create(target, duration, () => from = target.position,
                t => target.position = Tweener.Snap(Tweener.Lerp(from, endValue, t), snapping));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return Tweener.Create(target, duration, () => from = target.localPosition,
                t => target.localPosition = Tweener.Snap(Tweener.Lerp(from, endValue, t), snapping));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.localPosition.x,
                t => target.localPosition.x = Tweener.Snap(Tweener.Lerp(from, endValue, t), snapping));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.localPosition.y,
                t => target.localPosition.y = Tweener.Snap(Tweener.Lerp(from, endValue, t), snapping));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return Tweener.Create(target, duration, () => from = target.localScale,
                t => target.localScale = Tweener.Lerp(from, endValue, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.localScale.x,
                t => target.localScale.x = Tweener.Lerp(from, endValue, t));
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return Tweener.Create(target, duration, () => from = target.localScale.y,
                t => target.localScale.y = Tweener.Lerp(from, endValue, t));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, false, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, true, endValue, duration, mode);
        }

        // Fast turns each Euler angle the short way round; LocalAxisAdd adds endValue on the start
        // rotation's own axes (so incremental loops keep turning).
        private static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
        {
            Quaternion from = Quaternion.identity;
            Vector3 fromEuler = Vector3.zero;
            Vector3 change = Vector3.zero;
            return Tweener.Create(target, duration, () =>
            {
                from = local ? target.localRotation : target.rotation;
                fromEuler = from.eulerAngles;
                change = new Vector3(Turn(fromEuler.x, endValue.x), Turn(fromEuler.y, endValue.y), Turn(fromEuler.z, endValue.z));
            }, t =>
            {
                Quaternion q;
                if (mode == RotateMode.LocalAxisAdd)
                {
                    q = from * Quaternion.Euler(endValue * t);
                }
                else
                {
                    q = t == 1f ? Quaternion.Euler(endValue) : Quaternion.Euler(fromEuler + change * t);
                }
                if (local)
                {
                    target.localRotation = q;
                }
                else
                {
                    target.rotation = q;
                }
            });
        }

        private static float Turn(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        // Moves the world position from where it is through the points, in straight lines at an even
        // speed.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Vector3[] points = null;
            float[] lengths = null;
            return Tweener.Create(target, duration, () =>
            {
                points = new Vector3[path.Length + 1];
                points[0] = target.position;
                path.CopyTo(points, 1);
                lengths = new float[points.Length];
                for (int i = 1; i < points.Length; i++)
                {
                    lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
                }
            }, t => target.position = PointOnPath(points, lengths, t));
        }

        private static Vector3 PointOnPath(Vector3[] points, float[] lengths, float t)
        {
            float total = lengths[lengths.Length - 1];
            if (t >= 1f || total <= 0f)
            {
                return points[points.Length - 1];
            }
            float d = Math.Max(t, 0f) * total;
            int i = 1;
            while (i < points.Length - 1 && lengths[i] < d)
            {
                i++;
            }
            float segment = lengths[i] - lengths[i - 1];
            return segment > 0f ? Vector3.LerpUnclamped(points[i - 1], points[i], (d - lengths[i - 1]) / segment) : points[i];
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 from = Vector3.zero;
            Vector3[] offsets = null;
            return Tweener.Create(target, duration, () =>
            {
                from = target.localPosition;
                offsets = ShakeOffsets(duration, strength, vibrato, randomness, fadeOut);
            }, t => target.localPosition = Tweener.Snap(from + ShakeAt(offsets, t), snapping));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool fadeOut = true)
        {
            Quaternion from = Quaternion.identity;
            Vector3[] offsets = null;
            return Tweener.Create(target, duration, () =>
            {
                from = target.localRotation;
                offsets = ShakeOffsets(duration, strength, vibrato, randomness, fadeOut);
            }, t => target.localRotation = from * Quaternion.Euler(ShakeAt(offsets, t)));
        }

        // The offsets a shake passes through, evenly spaced in time: vibrato per second, to alternate
        // sides, each axis up to its strength (less by a random part that grows with randomness, of at
        // most 180), fading to nothing when fadeOut is set, and back at the start at the end.
        internal static Vector3[] ShakeOffsets(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector3[count + 1];
            // Here randomness only shortens each axis's offset. In DOTween it is an angle, up to
            // 180 degrees, by which each shake's direction may turn, so at 0 the shake stays on
            // one line.
            float spread = Math.Min(Math.Abs(randomness), 180f) / 180f;
            for (int i = 1; i < count; i++)
            {
                float size = (i % 2 == 1 ? 1f : -1f) * (fadeOut ? 1f - (float)i / count : 1f);
                offsets[i] = new Vector3(
                    strength.x * size * (1f - spread * (float)random.NextDouble()),
                    strength.y * size * (1f - spread * (float)random.NextDouble()),
                    strength.z * size * (1f - spread * (float)random.NextDouble()));
            }
            return offsets;
        }

        internal static Vector3 ShakeAt(Vector3[] offsets, float t)
        {
            float p = Math.Clamp(t, 0f, 1f) * (offsets.Length - 1);
            int i = Math.Min((int)p, offsets.Length - 2);
            return Vector3.LerpUnclamped(offsets[i], offsets[i + 1], p - i);
        }

        // Kills the tweens whose target is this component.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
