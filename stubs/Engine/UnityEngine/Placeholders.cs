// Stand-in for the scene and prefab content that no file holds (Unity's serialized scenes and
// prefabs): blank objects of the types the game's components expect, and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Placeholders
    {
        private const int MaxDepth = 4;
        private static readonly Assembly engine = typeof(Object).Assembly;

        // Root components of the scene being built; fields of their type point at them.
        internal static List<Component> sceneRoots = new List<Component>();

        public static GameObject NewChild(GameObject parent, string name)
        {
            var go = new GameObject(name, true) { placeholder = true, isAsset = parent.isAsset };
            go.transform.parentTransform = parent.transform;
            parent.transform.children.Add(go.transform);
            return go;
        }

        public static Component GrowComponent(GameObject go, Type type)
        {
            if (!go.placeholder || go.destroyed || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            return Lifecycle.AddComponent(go, type, true);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)))
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type t)
        {
            // Nested collections pass here, so List<int[]> or int[][] count as serialized, though
            // Unity serializes neither a jagged array nor a list of lists.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsGenericType && !typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return false;
            }
            // Any struct counts here, whereas Unity serializes a custom struct only when it
            // carries [Serializable].
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || typeof(UnityEventBase).IsAssignableFrom(t) || t.IsValueType || t.IsDefined(typeof(SerializableAttribute));
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != engine; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        // Gives each serialized field that nothing set a blank object of its type.
        public static void Fill(object target, int depth, GameObject owner = null)
        {
            Component self = target as Component;
            owner = owner ?? self?.gameObject;
            if (owner == null || target.GetType().Assembly == engine)
            {
                return;
            }
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null && !(f.GetValue(target) is Object o && Object.IsNull(o)))
                {
                    continue;
                }
                object value = Blank(f.FieldType, f.Name, owner, self, depth);
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }

        private static object Blank(Type t, string name, GameObject owner, Component self, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(t);
            }
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                return t.IsAbstract ? null : Activator.CreateInstance(t);
            }
            // Unity leaves an unassigned GameObject field null, but here a new placeholder child
            // is made under the owner. This continues until MaxDepth levels, so components that
            // dereference the field at once do not fail.
            if (t == typeof(GameObject))
            {
                return depth < MaxDepth ? NewChild(owner, name) : null;
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                // Unlike Unity, which leaves an unassigned component reference null, this looks
                // for a matching component on the owner, its ancestors or the scene roots. If none
                // is found, it adds one on a new child.
                Component existing = FindExisting(t, owner, self);
                if (existing != null)
                {
                    return existing;
                }
                if (depth >= MaxDepth || t.IsAbstract)
                {
                    return null;
                }
                GameObject child = NewChild(owner, name);
                if (typeof(Transform).IsAssignableFrom(t))
                {
                    return t.IsInstanceOfType(child.transform) ? child.transform : null;
                }
                return Lifecycle.AddComponent(child, t, false) is Component c ? FillAndReturn(c, depth + 1) : null;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (t.IsAbstract || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    return null;
                }
                // An asset field such as a sprite or material stays null in Unity when nothing
                // assigns it. Here it gets a new blank instance named after the field, made
                // through its parameterless constructor.
                var asset = (Object)Activator.CreateInstance(t, true);
                asset.name = name;
                return asset;
            }
            if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute)) && t.GetConstructor(Type.EmptyTypes) != null && depth < MaxDepth)
            {
                object plain = Activator.CreateInstance(t);
                Fill(plain, depth + 1, owner);
                return plain;
            }
            return null;
        }

        private static Component FillAndReturn(Component c, int depth)
        {
            Fill(c, depth);
            return c;
        }

        private static Component FindExisting(Type t, GameObject owner, Component self)
        {
            for (Transform tr = owner.transform; !ReferenceEquals(tr, null); tr = tr.parentTransform)
            {
                foreach (Component c in tr.gameObject.components)
                {
                    if (t.IsInstanceOfType(c) && !ReferenceEquals(c, self) && !(c is Transform))
                    {
                        return c;
                    }
                }
            }
            return sceneRoots.FirstOrDefault(c => t.IsInstanceOfType(c) && !ReferenceEquals(c, self) && !c.destroyed);
        }
    }

    /// <summary>
    /// For the host's scene table: blank content of the kind a scene or prefab file holds, under a
    /// parent, carrying a component whose serialized fields are filled with blank objects.
    /// </summary>
    public static class SceneContent
    {
        public static T Blank<T>(Transform parent, string name) where T : Component
        {
            return (T)Blank(parent, name, typeof(T));
        }

        public static Component Blank(Transform parent, string name, Type type)
        {
            GameObject go = Placeholders.NewChild(parent.gameObject, name);
            return typeof(Transform).IsAssignableFrom(type) ? go.transform : Lifecycle.AddComponent(go, type, true);
        }

        public static T[] Blanks<T>(Transform parent, string name, int count) where T : Component
        {
            var items = new T[count];
            for (int i = 0; i < count; i++)
            {
                items[i] = Blank<T>(parent, name + i);
            }
            return items;
        }
    }

    internal static class Cloner
    {
        public static Transform TransformOf(Object o)
        {
            return (o as GameObject)?.transform ?? (o as Component)?.transform;
        }

        public static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return CloneHierarchy(go, parent, worldPositionStays, out _);
            }
            if (original is Component comp)
            {
                CloneHierarchy(comp.gameObject, parent, worldPositionStays, out Dictionary<object, object> map);
                return (Object)map[comp];
            }
            // Unity makes a new instance and copies the serialized fields of such an asset into
            // it. Here MemberwiseClone makes a shallow copy of every field, so lists and nested
            // objects stay shared with the original.
            var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, bool worldPositionStays, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> sources = Hierarchy.Walk(source, true).ToList();
            foreach (GameObject src in sources)
            {
                var dst = new GameObject(src == source ? src.name + "(Clone)" : src.name, true)
                {
                    tag = src.tag,
                    layer = src.layer,
                    placeholder = src.placeholder,
                    activeSelfState = src == source ? false : src.activeSelfState
                };
                map[src] = dst;
                map[src.transform] = dst.transform;
            }
            foreach (GameObject src in sources)
            {
                var dst = (GameObject)map[src];
                Transform st = src.transform, dt = dst.transform;
                dt.localPosition = st.localPosition;
                dt.localRotation = st.localRotation;
                dt.localScale = st.localScale;
                if (st is RectTransform srt && dt is RectTransform drt)
                {
                    drt.sizeDelta = srt.sizeDelta;
                    drt.pivot = srt.pivot;
                    drt.anchorMin = srt.anchorMin;
                    drt.anchorMax = srt.anchorMax;
                }
                foreach (Transform child in st.children)
                {
                    var dc = (Transform)map[child];
                    dc.parentTransform = dt;
                    dt.children.Add(dc);
                }
                foreach (Component c in src.components.Skip(1))
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.AttachTo(dst);
                    dst.components.Add(copy);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy).enabledState = b.enabledState;
                    }
                    if (copy is MonoBehaviour mb)
                    {
                        Lifecycle.behaviours.Add(mb);
                    }
                    map[c] = copy;
                }
            }
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    CopyFields(src, pair.Value, map);
                }
            }
            var root = (GameObject)map[source];
            if (parent != null)
            {
                Vector3 worldPos = source.transform.position;
                root.transform.parentTransform = parent;
                parent.children.Add(root.transform);
                if (worldPositionStays)
                {
                    root.transform.position = worldPos;
                }
            }
            root.activeSelfState = source.activeSelfState;
            Lifecycle.HierarchyActivityChanged(root, false);
            return root;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            bool engineType = src.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool copy = engineType || t.Assembly == typeof(Object).Assembly
                        ? !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly
                        : Placeholders.IsSerialized(f);
                    if (copy)
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                    }
                }
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType && !v.GetType().IsDefined(typeof(SerializableAttribute)) || v is Delegate)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            if (v is UnityEventBase)
            {
                // Unity carries the persistent listeners of a UnityEvent over to the clone, but
                // here the clone gets a new event with no listeners.
                return Activator.CreateInstance(v.GetType());
            }
            if (depth > 8)
            {
                return v;
            }
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            Type type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            // Every field of a nested serializable class is copied here, including [NonSerialized]
            // and unmarked private ones. Unity's Instantiate copies only serialized fields.
            if (type.IsDefined(typeof(SerializableAttribute)) && !(v is IEnumerable))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                    }
                }
                return copy;
            }
            return v;
        }
    }
}
