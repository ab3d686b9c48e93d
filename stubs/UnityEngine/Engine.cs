// Stand-in for Unity's player loop, coroutines and time: the host (the example or a test) steps
// frames with Engine.Step; each frame has the fixed Time.deltaTime, so runs repeat exactly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        static List<Coroutine> sCoroutines = new List<Coroutine>();
        static List<Action> sNextFrame = new List<Action>();

        /// <summary>
        /// One frame: what was put off to it, then Start where it has not run, Update, and the
        /// coroutines whose wait is over.
        /// </summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.time = Time.frameCount * Time.deltaTime;
            List<Action> actions = new List<Action>(sNextFrame);
            sNextFrame.Clear();
            foreach (Action action in actions)
            {
                Run(action);
            }
            foreach (MonoBehaviour mb in sBehaviours.ToArray())
            {
                if (!mb.mStarted && mb.enabled && !mb.mDestroyed)
                {
                    mb.mStarted = true;
                    Send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in sBehaviours.ToArray())
            {
                if (mb.mStarted && mb.enabled && !mb.mDestroyed)
                {
                    Send(mb, "Update");
                }
            }
            foreach (Coroutine co in sCoroutines.ToArray())
            {
                if (co.mOwner.mDestroyed)
                {
                    sCoroutines.Remove(co);
                }
                else if (!(co.mWait is YieldInstruction) || !((YieldInstruction)co.mWait).keepWaiting)
                {
                    Resume(co);
                }
            }
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Forgets every object, coroutine, loaded bundle and scene, and sets time back to 0.
        /// </summary>
        public static void Reset()
        {
            foreach (MonoBehaviour mb in sBehaviours)
            {
                mb.mDestroyed = true;
                mb.gameObject.mDestroyed = true;
            }
            sBehaviours.Clear();
            sCoroutines.Clear();
            sNextFrame.Clear();
            AssetBundle.sLoaded.Clear();
            SceneManagement.SceneManager.sLoaded.Clear();
            Time.frameCount = 0;
            Time.time = 0;
        }

        internal static void NextFrame(Action action)
        {
            sNextFrame.Add(action);
        }

        internal static void Add(MonoBehaviour mb)
        {
            if (mb == null)
            {
                return;
            }
            mb.mStarted = false;
            sBehaviours.Add(mb);
            Send(mb, "Awake");
            if (mb.enabled)
            {
                Send(mb, "OnEnable");
            }
        }

        internal static void Remove(MonoBehaviour mb)
        {
            if (mb == null || !sBehaviours.Contains(mb))
            {
                return;
            }
            if (mb.enabled)
            {
                Send(mb, "OnDisable");
            }
            Send(mb, "OnDestroy");
            sBehaviours.Remove(mb);
        }

        /// <summary>
        /// Calls the message method of that name, public or not, as Unity does; an exception is
        /// logged and the frame goes on.
        /// </summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            if (mb == null || !sBehaviours.Contains(mb))
            {
                return;
            }
            for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    Run(() => method.Invoke(mb, null));
                    return;
                }
            }
        }

        internal static void Start(Coroutine co)
        {
            sCoroutines.Add(co);
            Resume(co);
        }

        /// <summary>
        /// Runs the routine to its next yield; a yielded IEnumerator runs nested until it ends.
        /// </summary>
        static void Resume(Coroutine co)
        {
            while (co.mStack.Count > 0)
            {
                IEnumerator top = co.mStack.Peek();
                bool more = false;
                Run(() => more = top.MoveNext());
                if (!more)
                {
                    co.mStack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator)
                {
                    co.mStack.Push((IEnumerator)top.Current);
                    continue;
                }
                co.mWait = top.Current;
                return;
            }
            co.mDone = true;
            sCoroutines.Remove(co);
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
        }
    }

    /// <summary>
    /// What a coroutine can yield; it resumes on the first frame on which keepWaiting is false.
    /// </summary>
    public class YieldInstruction
    {
        internal virtual bool keepWaiting
        {
            get { return false; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal object mWait;
        internal bool mDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mStack.Push(routine);
        }

        internal override bool keepWaiting
        {
            get { return !mDone; }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        float mEnd;

        public WaitForSeconds(float seconds)
        {
            mEnd = Time.time + seconds;
        }

        internal override bool keepWaiting
        {
            get { return Time.time < mEnd; }
        }
    }

    /// <summary>
    /// Completes on the next frame, then calls completed.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        public event Action<AsyncOperation> completed;

        internal AsyncOperation(Action onDone)
        {
            Engine.NextFrame(() => {
                onDone();
                isDone = true;
                if (completed != null)
                {
                    completed(this);
                }
            });
        }

        internal override bool keepWaiting
        {
            get { return !isDone; }
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            get { return 0.1f; }
        }

        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }
}
