// Stand-in for the Unity player loop (the Unity engine is not available here; this class has no Unity name): the host
// (Player, tests) drives it frame by frame. Each frame advances game time by a fixed step so that runs repeat, then runs
// FixedUpdate steps, Start, Update, coroutines, timers, LateUpdate, OnGUI, end-of-frame coroutines and pending destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();

        public const float FrameStep = 1f / 60f;

        /// <summary>Raised at the start of each frame, before any script runs (input stand-ins reset per-frame state here).</summary>
        public static event Action FrameStarting;

        /// <summary>Raised after each frame has ended.</summary>
        public static event Action FrameEnded;

        public static void Frame()
        {
            FrameStarting?.Invoke();
            Time.BeginFrame(FrameStep);
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.BeginFixed();
                CallAll("FixedUpdate");
                Resume(Coroutine.Phase.FixedUpdate);
                Time.EndFixed();
            }
            RunStarts();
            CallAll("Update");
            Resume(Coroutine.Phase.Update);
            RunTimers();
            CallAll("LateUpdate");
            GUI.labels.Clear();
            // OnGUI is called once per frame in this stub, while Unity calls it at least twice per
            // frame, once for layout and once for repaint.
            CallAll("OnGUI");
            Resume(Coroutine.Phase.EndOfFrame);
            DestroyPending();
            FrameEnded?.Invoke();
        }

        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void Run(float seconds)
        {
            var end = Time.unscaledTime + seconds - FrameStep / 2f;
            do
            {
                Frame();
            }
            while (Time.unscaledTime < end);
        }

        /// <summary>Destroys every object and coroutine and sets time back to zero, as a new start of the program.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.Where(g => g.transform.parent == null).ToList())
            {
                go.DestroyNow();
            }
            foreach (var so in ScriptableObject.live.ToList())
            {
                so.DestroyNow();
            }
            gameObjects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            timers.Clear();
            Time.Reset();
            ResetHooks?.Invoke();
        }

        /// <summary>Stand-ins of other libraries register here to drop their state on Reset.</summary>
        public static event Action ResetHooks;

        internal static void After(float seconds, Action action)
        {
            timers.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (var go in gameObjects.ToList())
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    foreach (var component in go.components.ToList())
                    {
                        if (component is MonoBehaviour behaviour && !behaviour.destroyed && behaviour.enabled && behaviour.awoken)
                        {
                            yield return behaviour;
                        }
                    }
                }
            }
        }

        private static void RunStarts()
        {
            bool any;
            do
            {
                any = false;
                foreach (var behaviour in LiveBehaviours())
                {
                    if (!behaviour.started && behaviour.gameObject.activeInHierarchy && behaviour.enabled)
                    {
                        behaviour.started = true;
                        any = true;
                        var result = Messages.Invoke(behaviour, "Start", null);
                        if (result is IEnumerator routine && !behaviour.destroyed)
                        {
                            behaviour.StartCoroutine(routine);
                        }
                    }
                }
            }
            while (any);
        }

        private static void CallAll(string message)
        {
            foreach (var behaviour in LiveBehaviours())
            {
                if (behaviour.started && behaviour.gameObject.activeInHierarchy && behaviour.enabled)
                {
                    Messages.Send(behaviour, message, null);
                }
            }
        }

        private static void RunTimers()
        {
            foreach (var timer in timers.Where(t => t.Key <= Time.time).ToList())
            {
                timers.Remove(timer);
                Messages.Guard(timer.Value);
            }
        }

        private static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var obj in batch)
                {
                    obj.DestroyNow();
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Component owner, Func<Coroutine, bool> match)
        {
            foreach (var coroutine in coroutines.Where(c => c.owner == owner && (match == null || match(c))).ToList())
            {
                Finish(coroutine);
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.finished = true;
            coroutines.Remove(coroutine);
            if (coroutine.child != null)
            {
                Finish(coroutine.child);
            }
        }

        private static void Resume(Coroutine.Phase phase)
        {
            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutine.finished && coroutine.child == null && coroutine.phase == phase && coroutine.Ready())
                {
                    Advance(coroutine);
                }
            }
        }

        private static void Advance(Coroutine coroutine)
        {
            while (true)
            {
                if (coroutine.owner.destroyed)
                {
                    Finish(coroutine);
                    return;
                }
                bool next;
                try
                {
                    next = coroutine.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    next = false;
                }
                if (coroutine.finished)
                {
                    return;
                }
                if (!next)
                {
                    Finish(coroutine);
                    var parent = coroutine.parent;
                    if (parent != null && !parent.finished)
                    {
                        parent.child = null;
                        coroutine = parent;
                        continue;
                    }
                    return;
                }
                if (!coroutine.Wait(coroutine.routine.Current))
                {
                    return;
                }
                coroutine = coroutine.child;
            }
        }
    }

    internal static class Messages
    {
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        private static MethodInfo Find(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (!cache.TryGetValue(key, out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract)
                        .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                }
                cache[key] = method;
            }
            return method;
        }

        /// <summary>Calls the message method if the object has one, logging its exception as Unity does; true if it exists.</summary>
        public static bool Send(object target, string name, object arg)
        {
            var method = Find(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            Call(target, method, arg);
            return true;
        }

        public static object Invoke(object target, string name, object arg)
        {
            var method = Find(target.GetType(), name);
            return method == null ? null : Call(target, method, arg);
        }

        private static object Call(object target, MethodInfo method, object arg)
        {
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
            catch (ArgumentException e)
            {
                // The message's argument does not fit the method's parameter.
                Debug.LogException(e);
                return null;
            }
        }

        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
