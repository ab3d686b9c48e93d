// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Transform, Behaviour and
// MonoBehaviour: a plain C# object model that keeps Unity's rules the scripts rely on (messages
// Awake, OnEnable, Start, Update, OnDisable, OnDestroy; == null once destroyed). Frames are stepped
// by the host through Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;

        public virtual string name { get; set; }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.mDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            if (IsNull(x) || IsNull(y))
            {
                return IsNull(x) && IsNull(y);
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Destroys at once: a GameObject with all its components and children, or one component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in new List<Transform>(go.transform.mChildren))
                {
                    Destroy(child.gameObject);
                }
                foreach (Component c in new List<Component>(go.mComponents))
                {
                    Destroy(c);
                }
                go.transform.parent = null;
            }
            Component component = obj as Component;
            if (component != null)
            {
                Engine.Remove(component as MonoBehaviour);
                component.gameObject.mComponents.Remove(component);
            }
            obj.mDestroyed = true;
        }

        /// <summary>
        /// There is one scene that never unloads, so every object already survives.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>
        /// Copies a GameObject with a copy of each of its components (a prefab's instance).
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            foreach (Component c in source.mComponents)
            {
                if (!(c is Transform))
                {
                    copy.Attach((Component)c.MemberwiseClone());
                }
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> mComponents = new List<Component>();

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Attach(Activator.CreateInstance<T>());
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            component.mDestroyed = false;
            mComponents.Add(component);
            Engine.Add(component as MonoBehaviour);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        internal List<Transform> mChildren = new List<Transform>();
        Transform mParent;

        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; }

        public Transform parent
        {
            get { return mParent; }
            set
            {
                if (mParent != null)
                {
                    mParent.mChildren.Remove(this);
                }
                mParent = value;
                if (value != null)
                {
                    value.mChildren.Add(this);
                }
            }
        }

        public int childCount
        {
            get { return mChildren.Count; }
        }

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;

        /// <summary>
        /// A change calls OnEnable or OnDisable on a MonoBehaviour that has woken.
        /// </summary>
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled != value)
                {
                    mEnabled = value;
                    Engine.Send(this as MonoBehaviour, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mStarted;

        /// <summary>
        /// Runs the routine at once up to its first yield; the engine resumes it on later frames.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            Engine.Start(co);
            return co;
        }
    }
}
