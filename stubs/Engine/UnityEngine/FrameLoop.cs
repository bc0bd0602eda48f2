// Stand-in for the Unity engine's player loop: the one frame-loop driver that the host and the
// tests call. A frame advances Time, runs Start, Update, Invoke, coroutines, tweens, LateUpdate,
// end-of-frame coroutines, pending destroys and a pending scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameLoop
    {
        public const float DefaultFrameTime = 1f / 30f;

        private sealed class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
        }

        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invocations = new List<Invocation>();
        private static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();

        // DOTween's update, hooked in by the tween stand-in: (scaled, unscaled) delta time.
        internal static Action<float, float> tweenUpdate;

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Tick(float dt = DefaultFrameTime)
        {
            Time.Advance(dt);
            Lifecycle.RunStarts();
            Lifecycle.Broadcast("Update");
            RunInvocations();
            RunCoroutines(false);
            tweenUpdate?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);
            Lifecycle.Broadcast("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            SceneManager.LoadPending();
            Input.EndFrame();
        }

        /// <summary>Runs frames until the given game time has passed, without waiting.</summary>
        public static void Run(float seconds, float dt = DefaultFrameTime)
        {
            for (float t = 0; t < seconds; t += dt)
            {
                Tick(dt);
            }
        }

        /// <summary>Runs frames in real time until the condition holds (for network answers).</summary>
        public static bool RunUntil(Func<bool> condition, float realSeconds = 10f, float dt = DefaultFrameTime)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(realSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Tick(dt);
                Thread.Sleep(2);
            }
            return true;
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            destroys.Add((target, Time.time + delay));
        }

        internal static void DestroyNow(Object target)
        {
            if (target is GameObject go)
            {
                Lifecycle.DestroyGameObject(go);
            }
            else if (target is Transform t)
            {
                Lifecycle.DestroyGameObject(t.gameObject);
            }
            else if (target is Component c)
            {
                Lifecycle.DestroyComponent(c);
            }
            else
            {
                target.destroyed = true;
            }
        }

        private static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
            {
                if (d.time <= Time.time)
                {
                    destroys.Remove(d);
                    if (!Object.IsNull(d.target))
                    {
                        DestroyNow(d.target);
                    }
                }
            }
        }

        internal static void DestroyScene()
        {
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (!go.destroyed && !go.isAsset && ReferenceEquals(go.transform.parentTransform, null) && !go.persistent)
                {
                    Lifecycle.DestroyGameObject(go);
                }
            }
            destroys.RemoveAll(d => Object.IsNull(d.target));
        }

        internal static void ScheduleInvoke(MonoBehaviour target, string method, float delay)
        {
            invocations.Add(new Invocation { Target = target, Method = method, Time = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invocations.RemoveAll(i => ReferenceEquals(i.Target, target) && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invocations.Any(i => ReferenceEquals(i.Target, target) && i.Method == method);
        }

        private static void RunInvocations()
        {
            foreach (Invocation inv in invocations.ToArray())
            {
                if (inv.Time > Time.time || !invocations.Contains(inv))
                {
                    continue;
                }
                invocations.Remove(inv);
                if (!inv.Target.destroyed)
                {
                    Lifecycle.Send(inv.Target, inv.Method);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, name);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, object key)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner) && (ReferenceEquals(co, key) || ReferenceEquals(co.root, key) || key is string s && co.name == s))
                {
                    Finish(co);
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    Finish(co);
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = current;
                co.resumeAt = current is WaitForSeconds ws ? Time.time + ws.seconds : 0f;
                co.startedFrame = Time.frameCount;
                return;
            }
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitFor;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            switch (w)
            {
                case null:
                    return co.startedFrame < Time.frameCount;
                case WaitForSeconds _:
                    return Time.time >= co.resumeAt;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                // Any other yielded value resumes on the next frame here, WaitForFixedUpdate
                // included, because this stub has no fixed-update step. Unity resumes
                // WaitForFixedUpdate after the next physics step.
                default:
                    return co.startedFrame < Time.frameCount;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (Ready(co, endOfFrame))
                {
                    Step(co);
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        internal int startedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            this.owner = owner;
            root = routine;
            this.name = name;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float end = -1f;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (end < 0f)
                {
                    end = Time.realtimeSinceStartup + waitTime;
                }
                return Time.realtimeSinceStartup < end;
            }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }

        public virtual float progress
        {
            // This reports only 0 or 1. Unity's loading operations report progress that rises
            // while they run.
            get { return isDone ? 1f : 0f; }
        }

        public event Action<AsyncOperation> completed;

        internal void RaiseCompleted()
        {
            completed?.Invoke(this);
        }
    }
}
