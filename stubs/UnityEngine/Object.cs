// Stand-in for Unity (not the engine): the object model. GameObjects with components, transforms,
// SendMessage, Instantiate, Destroy and FindObjectOfType, as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// GameObjects hold lists of components, and every attached component also joins the engine's
    /// list, which FindObjectsOfType searches and the player loop drives. Instantiate copies a
    /// tree, points the copies' fields at one another, then runs Awake on the copied scripts.
    /// Destroy only flags objects, which then test false and equal null.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public class Object
    {
        string m_name = string.Empty;
        internal bool destroyed;

        public string name
        {
            get { return this is Component ? ((Component)this).gameObject.name : m_name; }
            // On a component this stub stores a name that the getter never returns, so the
            // GameObject keeps its old name; in Unity, setting a component's name renames its
            // GameObject.
            set { m_name = value; }
        }

        // A destroyed object compares equal to null and tests false, as in Unity.
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!a || !b)
            {
                return !a && !b;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // Copies a GameObject tree with its components; references inside the tree point at the copies.
        public static Object Instantiate(Object original)
        {
            GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (Object o in map.Values)
            {
                if (o is Component)
                {
                    PointAtCopies((Component)o, map);
                }
            }
            foreach (Object o in map.Values)
            {
                if (o is MonoBehaviour)
                {
                    Engine.Awaken((MonoBehaviour)o);
                }
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.active = source.active;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.parent = parent;
            // Only position and scale are copied, so a clone starts with no turn in eulerAngles;
            // Unity's Instantiate keeps the original's rotation.
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component copy = c.Copy();
                    go.Attach(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        static void PointAtCopies(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    Object copy;
                    if (value is Object && map.TryGetValue((Object)value, out copy))
                    {
                        f.SetValue(c, copy);
                    }
                    else if (value is Array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        Array array = (Array)((Array)value).Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            Object item = (Object)array.GetValue(i);
                            if (item != null && map.TryGetValue(item, out copy))
                            {
                                array.SetValue(copy, i);
                            }
                        }
                        f.SetValue(c, array);
                    }
                }
            }
        }

        /// <summary>
        /// Destruction takes effect at once here: the object tests false and a GameObject leaves
        /// its parent straight away. Unity waits until the end of the current frame's Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject)
            {
                GameObject go = (GameObject)obj;
                go.transform.parent = null;
                go.DestroyTree();
            }
            else if (obj is Component)
            {
                ((Component)obj).gameObject.components.Remove((Component)obj);
                obj.destroyed = true;
            }
            else if (obj)
            {
                obj.destroyed = true;
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            // Only attached components are searched here, so asking for GameObject or any other
            // non-component type gives an empty array; Unity also finds loaded objects that are
            // not components.
            foreach (Component c in Engine.components)
            {
                if (c && type.IsInstanceOfType(c) && c.gameObject.active)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        Transform m_transform;

        public string tag = "Untagged";
        public int layer;
        public bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            Attach(m_transform);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Adds what [RequireComponent] asks for first, as Unity does.
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(rc.m_Type0) == null)
                {
                    AddComponent(rc.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (c is MonoBehaviour)
            {
                // Awake runs even when the GameObject is inactive; Unity holds back Awake until
                // the object becomes active.
                Engine.Awaken((MonoBehaviour)c);
            }
            return c;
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
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found);
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        // Calls the named method, public or not, on every script of this object.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    received |= Engine.Invoke((MonoBehaviour)c, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal void DestroyTree()
        {
            destroyed = true;
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.DestroyTree();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public Camera camera { get { return gameObject.camera; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Animation animation { get { return gameObject.animation; } }
        public Collider collider { get { return gameObject.collider; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        // A copy for Instantiate; components holding their own lists copy those too.
        internal virtual Component Copy()
        {
            Component c = (Component)MemberwiseClone();
            c.destroyed = false;
            return c;
        }

        // The engine's own work each frame (animations, sounds), after the scripts' Update.
        internal virtual void EngineUpdate()
        {
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal override Component Copy()
        {
            MonoBehaviour mb = (MonoBehaviour)base.Copy();
            mb.awoken = false;
            mb.started = false;
            return mb;
        }
    }

    public class Transform : Component
    {
        Transform m_parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        // Setting the parent keeps the world position, as in Unity.
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 world = position;
                if (m_parent != null)
                {
                    m_parent.children.Remove(this);
                }
                m_parent = value;
                if (m_parent != null)
                {
                    m_parent.children.Add(this);
                }
                position = world;
            }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition); }
            set
            {
                if (m_parent == null)
                {
                    localPosition = value;
                }
                else
                {
                    Vector3 s = m_parent.lossyScale;
                    Vector3 d = value - m_parent.position;
                    localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
                }
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public int GetChildCount()
        {
            return children.Count;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // No rotation maths: the turn about each axis is kept, not applied.
        public void Rotate(Vector3 axis, float angle)
        {
            eulerAngles += axis * angle;
        }
    }
}
