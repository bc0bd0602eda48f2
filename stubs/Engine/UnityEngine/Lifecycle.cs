// Stand-in for the Unity engine's message dispatch: Awake, OnEnable, Start, OnDisable and
// OnDestroy, sent by reflection as Unity sends them, and the hierarchy walks they rest on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Hierarchy
    {
        public static IEnumerable<GameObject> Walk(GameObject root, bool includeInactive)
        {
            if (!includeInactive && !root.activeSelf && !root.isAsset)
            {
                yield break;
            }
            yield return root;
            foreach (Transform child in root.transform.children.ToArray())
            {
                foreach (GameObject go in Walk(child.gameObject, includeInactive))
                {
                    yield return go;
                }
            }
        }
    }

    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        public static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (found != null)
                {
                    break;
                }
            }
            methods[(type, name)] = found;
            return found;
        }

        // Sends a message by name; an exception is logged and the caller goes on, as in Unity.
        public static object Send(MonoBehaviour target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                // Awake and OnEnable that return an IEnumerator are run as coroutines here, just
                // as Start is. In Unity, only Start of these three can act as a coroutine.
                if (result is IEnumerator routine && (name == "Start" || name == "Awake" || name == "OnEnable"))
                {
                    FrameLoop.StartCoroutine(target, routine, name);
                    return null;
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        public static Component AddComponent(GameObject go, Type type, bool fillFields)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && !go.components.Any(c => t.IsInstanceOfType(c)))
                    {
                        AddComponent(go, t, fillFields);
                    }
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.AttachTo(go);
            go.components.Add(component);
            if (fillFields)
            {
                Placeholders.Fill(component, 0);
            }
            if (component is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (go.activeInHierarchy)
                {
                    Awake(mb);
                    if (mb.enabledState && !mb.destroyed)
                    {
                        Enable(mb);
                    }
                }
            }
            return component;
        }

        private static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken)
            {
                return;
            }
            mb.awoken = true;
            Send(mb, "Awake");
        }

        private static void Enable(MonoBehaviour mb)
        {
            if (mb.onEnableSent)
            {
                return;
            }
            mb.onEnableSent = true;
            Send(mb, "OnEnable");
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableSent)
            {
                return;
            }
            mb.onEnableSent = false;
            Send(mb, "OnDisable");
        }

        // Activates a hierarchy that was built inactive: every Awake first, then every OnEnable.
        public static void Activate(IEnumerable<GameObject> objects)
        {
            var list = objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour mb in list)
            {
                if (mb.gameObject.activeInHierarchy && !mb.destroyed)
                {
                    Awake(mb);
                    if (mb.enabledState && mb.gameObject.activeInHierarchy && !mb.destroyed)
                    {
                        Enable(mb);
                    }
                }
            }
        }

        public static void HierarchyActivityChanged(GameObject go, bool before)
        {
            bool after = go.activeInHierarchy;
            if (before == after)
            {
                return;
            }
            if (after)
            {
                Activate(Hierarchy.Walk(go, false).ToList());
            }
            else
            {
                foreach (GameObject child in Hierarchy.Walk(go, true).ToList())
                {
                    foreach (MonoBehaviour mb in child.components.OfType<MonoBehaviour>().ToList())
                    {
                        Disable(mb);
                        FrameLoop.StopAllCoroutines(mb);
                    }
                }
            }
        }

        public static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabledState)
            {
                Awake(mb);
                Enable(mb);
            }
            else
            {
                Disable(mb);
            }
        }

        public static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        public static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled)
                {
                    Send(mb, message);
                }
            }
        }

        public static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                if (mb.gameObject.activeInHierarchy)
                {
                    Disable(mb);
                }
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
                behaviours.Remove(mb);
                FrameLoop.StopAllCoroutines(mb);
                FrameLoop.CancelInvoke(mb, null);
            }
            c.destroyed = true;
            c.gameObject?.components.Remove(c);
        }

        public static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            List<GameObject> tree = Hierarchy.Walk(go, true).ToList();
            foreach (GameObject child in tree)
            {
                if (child.activeInHierarchy)
                {
                    foreach (MonoBehaviour mb in child.components.OfType<MonoBehaviour>().ToList())
                    {
                        Disable(mb);
                    }
                }
            }
            foreach (GameObject child in tree)
            {
                foreach (MonoBehaviour mb in child.components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.awoken && !mb.destroyed)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
            }
            Transform parent = go.transform.parentTransform;
            if (!ReferenceEquals(parent, null))
            {
                parent.children.Remove(go.transform);
            }
            foreach (GameObject child in tree)
            {
                foreach (Component c in child.components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        behaviours.Remove(mb);
                        FrameLoop.StopAllCoroutines(mb);
                        FrameLoop.CancelInvoke(mb, null);
                    }
                    c.destroyed = true;
                }
                child.destroyed = true;
                GameObject.all.Remove(child);
            }
        }
    }
}
