// Unity engine stand-in: objects with Unity's null rule, Instantiate (deep copy), Destroy and the attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        private string _name;

        public virtual string name { get => _name ?? ""; set => _name = value; }
        internal virtual bool IsDestroyed => _destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.IsDestroyed, bn = b is null || b.IsDestroyed;
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && IsDestroyed;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives only the name, or an empty string when none is set; Unity's ToString adds the
        /// object's type in parentheses after the name.
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (!(obj is null)) Engine.Destroy(obj, t); }
        public static void DontDestroyOnLoad(Object obj) => Engine.RootOf(obj)?.KeepOnLoad();

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => Engine.Live()
            .Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.Components).OfType<T>().Where(c => c != null).ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, false, (position, rotation));
    }

    /// <summary>Copies objects as Unity does: serialized fields, references into the copy pointing into the copy.</summary>
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        public static Object Clone(Object original, Transform parent, bool worldStays, (Vector3, Quaternion)? pose)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CopyTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c)
                    CopyFields(c, pair.Value, map);
            if (parent != null)
                clone.transform.SetParent(parent, worldStays);
            if (pose.HasValue)
            {
                clone.transform.position = pose.Value.Item1;
                clone.transform.rotation = pose.Value.Item2;
            }
            clone.Register();
            return original is GameObject ? clone : (Object)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, true) { tag = source.tag, layer = source.layer };
            go._activeSelf = source.activeSelf;
            map[source] = go;
            foreach (var c in source.Components)
            {
                Component copy = c is Transform ? go.ReplaceTransform(c.GetType()) : go.Attach(c.GetType());
                map[c] = copy;
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Transform child in source.transform)
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (_fields)
            {
                if (_fields.TryGetValue(type, out var f))
                    return f;
                var list = new List<FieldInfo>();
                bool engine = type.Assembly == typeof(Object).Assembly;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                     && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (fi.IsNotSerialized || typeof(Delegate).IsAssignableFrom(fi.FieldType))
                            continue;
                        if (fi.IsPublic || fi.GetCustomAttribute<SerializeField>() != null || engine && t.Assembly == typeof(Object).Assembly)
                            list.Add(fi);
                    }
                }
                return _fields[type] = list.ToArray();
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var fi in SerializedFields(from.GetType()))
            {
                if (!Copyable(fi.FieldType))
                    continue;
                fi.SetValue(to, CopyValue(fi.GetValue(from), map, 0));
            }
        }

        private static bool Copyable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t))
                return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Copyable(t.GetGenericArguments()[0]);
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsValueType)
                return value;
            if (depth > 10)
                return null;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list)
                    copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if ((t.Attributes & TypeAttributes.Serializable) == 0)
                return value;
            var inst = Activator.CreateInstance(t, true);
            foreach (var fi in SerializedFields(t))
                if (Copyable(fi.FieldType))
                    fi.SetValue(inst, CopyValue(fi.GetValue(value), map, depth + 1));
            return inst;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only runs the type's constructor here; Unity's CreateInstance also calls the new
        /// ScriptableObject's Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type t) => (ScriptableObject)Activator.CreateInstance(t, true);
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// The menu name is dropped here; Unity's ContextMenu keeps it as its menuItem.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string name) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }
}
