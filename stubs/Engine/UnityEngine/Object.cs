// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour and
// MonoBehaviour, with the lifecycle messages the engine sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId = 1;

        [NonSerialized] internal bool destroyed;
        [NonSerialized] private int instanceId = nextId++;
        [NonSerialized] private string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return IsNull(this);
            }
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            // Only the short type name is used here; Unity prints the full one, as in "Cube
            // (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = (T)Cloner.Clone(original, parent, false);
            Transform t = Cloner.TransformOf(clone);
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            return Cloner.Clone(original, parent, worldPositionStays);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            FrameLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            FrameLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.persistent = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (go.destroyed || go.isAsset || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();

        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfState = true;
        [NonSerialized] internal bool persistent;
        // Blank scene or prefab content: asked for an engine component it lacks, it grows one.
        [NonSerialized] internal bool placeholder;
        // A loaded prefab: it is not in any scene and receives no messages.
        [NonSerialized] internal bool isAsset;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            all.Add(this);
            if (withTransform)
            {
                // Every GameObject made by this stub starts with a RectTransform, where Unity
                // gives a plain Transform unless a RectTransform is asked for.
                var rt = new RectTransform();
                rt.AttachTo(this);
                components.Add(rt);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfState; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !activeSelfState)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
            }
        }

        public bool active
        {
            get { return activeSelf; }
            set { SetActive(value); }
        }

        public Scene scene
        {
            get { return persistent ? new Scene("DontDestroyOnLoad") : SceneManager.GetActiveScene(); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfState == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            activeSelfState = value;
            Lifecycle.HierarchyActivityChanged(this, before);
        }

        public bool CompareTag(string t)
        {
            return tag == t;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            return Lifecycle.AddComponent(this, type, false);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            // Where no component matches, Unity returns null; this stub passes the miss to
            // Placeholders.GrowComponent instead, so a placeholder object can come back with a new
            // component.
            return Placeholders.GrowComponent(this, type);
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => c.GetType().Name == type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)components.FirstOrDefault(c => c is T);
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Hierarchy.Walk(this, includeInactive))
            {
                foreach (Component c in go.components)
                {
                    if (c is T t && (includeInactive || go.activeInHierarchy || go.isAsset))
                    {
                        return t;
                    }
                }
            }
            // On a miss this stub goes to Placeholders.GrowComponent rather than returning null as
            // Unity does.
            return (T)(object)Placeholders.GrowComponent(this, typeof(T));
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            foreach (GameObject go in Hierarchy.Walk(this, includeInactive))
            {
                found.AddRange(go.components.OfType<T>());
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // Parents are searched whatever their active state, while Unity's GetComponentInParent
            // by default skips inactive objects; a miss goes to Placeholders.GrowComponent instead
            // of giving null.
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
            {
                foreach (Component c in t.gameObject.components)
                {
                    if (c is T found)
                    {
                        return found;
                    }
                }
            }
            return (T)(object)Placeholders.GrowComponent(this, typeof(T));
        }

        public T[] GetComponentsInParent<T>()
        {
            var found = new List<T>();
            // Inactive parents are included here, while Unity's GetComponentsInParent by default
            // leaves out components on inactive objects.
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
            {
                found.AddRange(t.gameObject.components.OfType<T>());
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Lifecycle.Send(mb, methodName);
                }
            }
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in all.ToArray())
            {
                if (go.destroyed || go.isAsset || !go.activeInHierarchy || go.name != path[0] || !ReferenceEquals(go.transform.parent, null))
                {
                    continue;
                }
                Transform t = path.Length == 1 ? go.transform : go.transform.Find(string.Join("/", path.Skip(1)));
                if (t != null)
                {
                    return t.gameObject;
                }
            }
            foreach (GameObject go in all.ToArray())
            {
                if (path.Length == 1 && !go.destroyed && !go.isAsset && go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return all.Where(go => !go.destroyed && !go.isAsset && go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject owner;

        internal void AttachTo(GameObject go)
        {
            owner = go;
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner != null ? owner.name : base.name; }
            set
            {
                if (owner != null)
                {
                    owner.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public bool CompareTag(string t)
        {
            return owner.tag == t;
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            return owner.TryGetComponent(out component);
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>()
        {
            return owner.GetComponentsInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            owner.SendMessage(methodName);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledState = true;

        public bool enabled
        {
            get { return enabledState; }
            set
            {
                if (enabledState == value)
                {
                    return;
                }
                enabledState = value;
                Lifecycle.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledState && !destroyed && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool onEnableSent;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return FrameLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Lifecycle.Send(this, methodName, value);
            return result is IEnumerator routine ? FrameLoop.StartCoroutine(this, routine, methodName) : null;
        }

        public void StopCoroutine(Coroutine routine)
        {
            FrameLoop.StopCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            FrameLoop.StopCoroutine(this, routine);
        }

        public void StopCoroutine(string methodName)
        {
            FrameLoop.StopCoroutine(this, methodName);
        }

        public void StopAllCoroutines()
        {
            FrameLoop.StopAllCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            FrameLoop.ScheduleInvoke(this, methodName, time);
        }

        public void CancelInvoke()
        {
            FrameLoop.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            FrameLoop.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return FrameLoop.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
