// Stand-in for the Unity 4 engine (UnityEngine): Object, the base of every engine object, with Instantiate, Destroy and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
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
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return this.name + " (" + this.GetType().FullName + ")";
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static Object Instantiate(Object original)
        {
            var transform = GameObjectOf(original).transform;
            return Instantiate(original, transform.position, transform.rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var source = GameObjectOf(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CopyHierarchy(source, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map);
                }
            }

            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Host.Awaken(copy);
            return map[original] as Object;
        }

        private static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.activeSelf = source.activeSelf;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
            }

            foreach (Transform child in source.transform)
            {
                CopyHierarchy(child.gameObject, copy.transform, map);
            }

            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
            {
                var engineType = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Script types copy only their public fields, so private SerializeField fields
                    // keep their defaults and public NonSerialized fields are still copied, both
                    // unlike Unity's cloning.
                    if (engineType || field.IsPublic)
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }

            object mapped;
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }

            if (value is Object)
            {
                return value;
            }

            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }

                return copy;
            }

            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copy.Add(CopyValue(item, map));
                }

                return copy;
            }

            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && value.GetType().Assembly != typeof(object).Assembly)
            {
                var copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map);
                return copy;
            }

            // Other references, a Dictionary for one, are shared with the original, while Unity
            // does not serialize such fields and leaves the clone with the value its field
            // initializer sets.
            return value;
        }

        public static void Destroy(Object obj, float t = 0)
        {
            Host.Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Host.KeepOnLoad(GameObjectOf(target));
        }

        /// <summary>The GameObject itself, or the one a component belongs to.</summary>
        internal static GameObject GameObjectOf(Object o)
        {
            // Any other Object, such as a Material, fails this cast with an InvalidCastException,
            // so Instantiate here cannot copy it as Unity does.
            return o as GameObject ?? ((Component)o).gameObject;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched, so asking for GameObject finds nothing, unlike Unity.
            return Host.SceneObjects().SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }
    }
}
