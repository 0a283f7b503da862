// Stands in for Unity (UnityEngine.GameObject): the engine can't be had here. A GameObject holds its
// components; activating it runs Awake/OnEnable, deactivating it OnDisable, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// A GameObject keeps its components in a list that starts with its Transform, and every lookup
    /// passes over components marked destroyed. Activation collects the behaviours of the active
    /// hierarchy and wakes and enables each, deactivation disables children before their parent,
    /// and DestroyNow ends behaviours top down before detaching the object and dropping it from the
    /// frame loop. A placeholder answers a component lookup that finds nothing by making a blank
    /// component, unlike Unity, whose lookups return null and never add one; abstract types and
    /// scripts the game's own code adds with AddComponent&lt;T&gt; are left out.
    /// </summary>
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal Scene mScene;
        private Transform mTransform;
        private string mTag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true, typeof(Transform))
        {
            Activate(false);
        }

        public GameObject(string name, params Type[] components) : this(name, true, typeof(Transform))
        {
            foreach (var type in components)
            {
                if (typeof(Transform).IsAssignableFrom(type))
                {
                    ReplaceTransform(type);
                }
                else
                {
                    AttachComponent(type, false);
                }
            }
            Activate(false);
        }

        internal GameObject(string name, bool active, Type transformType)
        {
            this.name = name;
            mActiveSelf = active;
            mTransform = (Transform)CreateComponent(transformType);
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            mScene = SceneManager.GetActiveScene();
            FrameLoop.Register(this);
        }

        // A GameObject that is an asset (a prefab): in no scene, never woken; Instantiate copies it into the scene.
        internal static GameObject Asset(string name)
        {
            var go = new GameObject(name, true, typeof(Transform));
            go.mScene = default(Scene);
            go.mPlaceholder = true;
            return go;
        }

        // A blank stand-in for art that can't be had (and its copies and children): a child or a
        // component looked up on it is made blank on the spot, so code built on the art runs.
        internal bool mPlaceholder;

        internal GameObject BlankChild(string name)
        {
            var child = new GameObject(name, true, typeof(Transform)) { mPlaceholder = true };
            child.transform.AttachTo(transform);
            return child;
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return mTransform; }
        }

        // Unity 4's shortcut to the renderer.
        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        /// <summary>
        /// Any int is kept here, unlike Unity, which accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return mTag; }
            // Any string becomes the tag here, so CompareTag and the tag searches just compare
            // strings, unlike Unity, which rejects a tag not defined in its tag manager.
            set { mTag = value ?? "Untagged"; }
        }

        public Scene scene
        {
            get { return mScene; }
        }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!mActiveSelf || mDestroyed)
                {
                    return false;
                }
                var p = mTransform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public bool CompareTag(string tag)
        {
            return mTag == tag;
        }

        public void SetActive(bool value)
        {
            // A destroyed object just returns here, unlike Unity, where using a destroyed
            // GameObject throws MissingReferenceException.
            if (mActiveSelf == value || mDestroyed)
            {
                return;
            }
            bool parentActive = mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy;
            mActiveSelf = value;
            if (!parentActive)
            {
                return;
            }
            if (value)
            {
                Activate(true);
            }
            else
            {
                Deactivate();
            }
        }

        // Runs Awake and OnEnable over the active part of this hierarchy: parents first, Awake for all then OnEnable.
        internal void Activate(bool fromSetActive)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            var behaviours = new List<MonoBehaviour>();
            CollectActive(behaviours);
            foreach (var b in behaviours)
            {
                if (!b.mDestroyed)
                {
                    b.AwakeIfNeeded();
                    b.EnableIfNeeded();
                }
            }
        }

        private void CollectActive(List<MonoBehaviour> into)
        {
            if (!mActiveSelf || mDestroyed)
            {
                return;
            }
            foreach (var c in mComponents.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    into.Add(b);
                }
            }
            foreach (var child in mTransform.mChildren.ToArray())
            {
                child.gameObject.CollectActive(into);
            }
        }

        internal void Deactivate()
        {
            foreach (var child in mTransform.mChildren.ToArray())
            {
                if (child.gameObject.mActiveSelf)
                {
                    child.gameObject.Deactivate();
                }
            }
            foreach (var c in mComponents.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    b.DisableIfEnabled();
                }
            }
        }

        internal void MoveToScene(Scene scene)
        {
            mScene = scene;
            foreach (var child in mTransform.mChildren)
            {
                child.gameObject.MoveToScene(scene);
            }
        }

        internal static Component CreateComponent(Type type)
        {
            return (Component)Activator.CreateInstance(type, true);
        }

        internal Component AttachComponent(Type type, bool wake)
        {
            Component c;
            Component.sPendingOwner = this;
            try
            {
                c = CreateComponent(type);
            }
            finally
            {
                Component.sPendingOwner = null;
            }
            c.mGameObject = this;
            mComponents.Add(c);
            if (wake && c is MonoBehaviour b && activeInHierarchy)
            {
                b.AwakeIfNeeded();
                b.EnableIfNeeded();
            }
            return c;
        }

        private void ReplaceTransform(Type type)
        {
            var old = mTransform;
            Component.sPendingOwner = this;
            try
            {
                mTransform = (Transform)CreateComponent(type);
            }
            finally
            {
                Component.sPendingOwner = null;
            }
            mTransform.mGameObject = this;
            mTransform.TakeOver(old);
            mComponents[mComponents.IndexOf(old)] = mTransform;
            old.mDestroyed = true;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// A second copy of a component type is always added here, even for a class marked
        /// DisallowMultipleComponent, which Unity refuses.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(mTransform))
                {
                    return null;
                }
                ReplaceTransform(componentType);
                return mTransform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            return AttachComponent(componentType, true);
        }

        internal void RemoveComponent(Component c)
        {
            mComponents.Remove(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in mComponents)
            {
                if (type.IsInstanceOfType(c) && !c.mDestroyed)
                {
                    return c;
                }
            }
            if (mPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !mDestroyed && !AddedAtRunTime(type))
            {
                var made = typeof(Transform).IsAssignableFrom(type) ? AddComponent(type) : AttachComponent(type, mScene.IsValid());
                // A blank renderer draws with a blank material, as the art's would.
                if (made is Renderer renderer) renderer.sharedMaterial = new Material((Shader)null) { name = name };
                // A blank particle system plays its duration once.
                if (made is ParticleSystem particles) particles.loop = false;
                return made;
            }
            return null;
        }

        // A game's script that its own code adds (AddComponent<T>) is on an object only once added, as a
        // prefab carries just the scripts its file lists: a placeholder makes up engine and library
        // components and the game's other scripts (those its art carries), not these.
        private static readonly Dictionary<System.Reflection.Assembly, HashSet<Type>> sAddedAtRunTime = new Dictionary<System.Reflection.Assembly, HashSet<Type>>();

        private static bool AddedAtRunTime(Type type)
        {
            if (type.Assembly == typeof(GameObject).Assembly)
            {
                return false;
            }
            lock (sAddedAtRunTime)
            {
                if (!sAddedAtRunTime.TryGetValue(type.Assembly, out var added))
                {
                    // The generic methods the assembly calls are its MethodSpec rows (tokens 0x2B......).
                    added = new HashSet<Type>();
                    var module = type.Assembly.ManifestModule;
                    for (int row = 1; ; row++)
                    {
                        System.Reflection.MethodBase called;
                        try
                        {
                            called = module.ResolveMethod(0x2B000000 | row);
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            break;
                        }
                        catch (ArgumentException)
                        {
                            continue; // an instantiation over a caller's type parameter
                        }
                        if (called.Name == nameof(AddComponent) && called.DeclaringType == typeof(GameObject))
                        {
                            added.Add(called.GetGenericArguments()[0]);
                        }
                    }
                    sAddedAtRunTime[type.Assembly] = added;
                }
                return added.Contains(type);
            }
        }

        // The component of the type of that name, or of a type derived from it (as "MonoBehaviour" finds a script).
        public Component GetComponent(string type)
        {
            foreach (var c in mComponents)
            {
                for (var t = c.GetType(); t != null && !c.mDestroyed; t = t.BaseType)
                {
                    if (t.Name == type || t.FullName == type)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type)
        {
            return mComponents.Where(c => type.IsInstanceOfType(c) && !c.mDestroyed).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault() ?? (mPlaceholder ? GetComponent(type) : null);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents(type));
            foreach (var child in mTransform.mChildren)
            {
                child.gameObject.CollectInChildren(type, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            return GetComponentsInParent(type).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            for (var t = mTransform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    found.AddRange(t.gameObject.GetComponents(type));
                }
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!MonoBehaviour.Message(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        private bool Broadcast(string methodName, object parameter)
        {
            if (!activeInHierarchy)
            {
                return false;
            }
            bool any = MonoBehaviour.Message(this, methodName, parameter);
            foreach (var child in mTransform.mChildren.ToArray())
            {
                any |= child.gameObject.Broadcast(methodName, parameter);
            }
            return any;
        }

        internal override void DestroyNow()
        {
            if (mDestroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                Deactivate();
            }
            // Top down, as Unity does: the object's behaviours end (OnDestroy) while its children are still there.
            foreach (var c in mComponents.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    b.DestroyNow();
                }
            }
            foreach (var child in mTransform.mChildren.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            foreach (var c in mComponents)
            {
                c.mDestroyed = true;
            }
            mTransform.Detach();
            mDestroyed = true;
            FrameLoop.Unregister(this);
        }

        // Find by name (or by path "a/b/c", from a root), among active objects as Unity does.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/');
                int slash = parts.IndexOf('/');
                string rootName = slash < 0 ? parts : parts.Substring(0, slash);
                foreach (var go in FrameLoop.SceneObjects())
                {
                    if (go.transform.parent == null && go.name == rootName && go.activeInHierarchy)
                    {
                        var t = slash < 0 ? go.transform : go.transform.Find(parts.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy)
                        {
                            return t.gameObject;
                        }
                    }
                }
                return null;
            }
            return FrameLoop.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return FrameLoop.SceneObjects().Where(go => go.mTag == tag && go.activeInHierarchy).ToArray();
        }

    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }
}
