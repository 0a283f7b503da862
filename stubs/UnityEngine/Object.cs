// Stands in for Unity (UnityEngine.Object): the engine can't be had here. Objects live in the
// stand-in's scenes; a destroyed object compares equal to null, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int sNextId;
        private readonly int mInstanceId = ++sNextId;
        internal bool mDestroyed;
        private string mName;

        public virtual string name
        {
            get { return mName; }
            set { mName = value; }
        }

        public override int GetHashCode()
        {
            return mInstanceId;
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return this == o;
        }

        public override string ToString()
        {
            return (name ?? "") + " (" + GetType().FullName + ")";
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.mDestroyed;
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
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

        // Destroy takes effect at the end of the frame (or after t seconds), as in Unity. Two overloads,
        // as in Unity, so that Object.Destroy converts to an Action<T>.
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            FrameLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyObject(Object obj, float t = 0f)
        {
            Destroy(obj, t);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so any living object, asset or not, is
        /// destroyed at once. Unity refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            mDestroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsAlive(go))
            {
                go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, position, rotation);
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Clone(original, parent, true, position, rotation);
        }

        private static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                // An asset (texture, material, scriptable object...): a copy of its fields.
                var map = new Dictionary<object, object>();
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Cloner.CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                (copy as ScriptableObject)?.Created();
                return copy;
            }
            var clone = Cloner.CloneHierarchy(go, parent, worldStays, position, rotation);
            if (original is Component c)
            {
                int index = go.mComponents.IndexOf(c);
                return clone.mComponents[index];
            }
            return clone;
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
            foreach (var go in FrameLoop.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (var c in go.mComponents)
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

    // Copies a GameObject and its children the way Instantiate does: serialized fields are copied,
    // references into the copied hierarchy point at the copies.
    internal static class Cloner
    {
        public static GameObject CloneHierarchy(GameObject go, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = Shell(go, map, pairs);
            foreach (var p in pairs)
            {
                CopyFields(p.Key, p.Value, map);
            }
            var t = root.transform;
            if (parent != null)
            {
                if (position.HasValue)
                {
                    t.SetParent(parent, true);
                }
                else
                {
                    t.SetParent(parent, worldStays);
                }
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            root.name = go.name + "(Clone)";
            root.Activate(false);
            return root;
        }

        private static GameObject Shell(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, src.mActiveSelf, src.transform.GetType()) { mPlaceholder = src.mPlaceholder };
            map[src] = dst;
            dst.layer = src.layer;
            dst.tag = src.tag;
            var st = src.transform;
            var dt = dst.transform;
            map[st] = dt;
            pairs.Add(new KeyValuePair<Component, Component>(st, dt));
            foreach (var c in src.mComponents)
            {
                if (c is Transform)
                {
                    continue;
                }
                var copy = dst.AttachComponent(c.GetType(), false);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in st.mChildren)
            {
                var childCopy = Shell(child.gameObject, map, pairs);
                childCopy.transform.AttachTo(dt);
            }
            return dst;
        }

        private static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] SerializedFields(Type type)
        {
            if (sFields.TryGetValue(type, out var fields))
            {
                return fields;
            }
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                {
                    continue;
                }
                if (t == typeof(Transform) || t == typeof(RectTransform))
                {
                    // Only the transform's own values: its place in the hierarchy is rebuilt.
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => f.Name.StartsWith("mLocal") || f.Name.StartsWith("mRect")));
                    continue;
                }
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly)
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == typeof(Object).Assembly)
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            sFields[type] = fields;
            return fields;
        }

        public static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null field stays null in the copy. Unity instead gives a serialized field of a
            // [Serializable] class type a fresh empty instance.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : v;
            }
            var type = v.GetType();
            if (type.IsArray)
            {
                var a = (Array)v;
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var item in (System.Collections.IEnumerable)v)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            // A struct is returned as it stands, so Object references held inside it are not
            // remapped to the copies and still point into the source hierarchy. Unity remaps such
            // references in a serializable struct's fields too.
            if (type.IsValueType)
            {
                return v;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null
                && !typeof(Delegate).IsAssignableFrom(type))
            {
                var copy = Activator.CreateInstance(type);
                CopyFields(v, copy, map);
                return copy;
            }
            // Any other reference, such as a dictionary or a class without [Serializable], is
            // shared by source and copy. Unity does not serialize such fields, so it leaves them
            // as the copy's own construction set them.
            return v;
        }
    }
}
