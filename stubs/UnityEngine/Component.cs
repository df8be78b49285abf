// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (the Unity engine is not available here): the
// lifecycle messages (Awake, OnEnable, Start, OnDisable, OnDestroy) called by name as Unity does, coroutines and Invoke.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken;
        internal bool started;
        internal bool enabledCalled;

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

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        internal virtual bool IsEnabled
        {
            get { return true; }
        }

        internal void ResetLifecycle()
        {
            awoken = false;
            started = false;
            enabledCalled = false;
        }

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Messages.Send(this, "Awake", null);
            }
            if (IsEnabled && !enabledCalled && !destroyed)
            {
                enabledCalled = true;
                Messages.Send(this, "OnEnable", null);
            }
        }

        internal void Deactivate()
        {
            if (enabledCalled)
            {
                enabledCalled = false;
                Messages.Send(this, "OnDisable", null);
            }
            EngineLoop.StopCoroutines(this, null);
        }

        internal void Teardown(bool wasActive)
        {
            if (destroyed)
            {
                return;
            }
            Deactivate();
            if (awoken)
            {
                Messages.Send(this, "OnDestroy", null);
            }
            destroyed = true;
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            Teardown(gameObject.activeInHierarchy);
            gameObject.components.Remove(this);
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            return gameObject.TryGetComponent(out component);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInParent<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.BroadcastMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy && awoken)
                {
                    if (value && !enabledCalled)
                    {
                        enabledCalled = true;
                        Messages.Send(this, "OnEnable", null);
                    }
                    else if (!value && enabledCalled)
                    {
                        enabledCalled = false;
                        Messages.Send(this, "OnDisable", null);
                    }
                }
            }
        }

        internal override bool IsEnabled
        {
            get { return _enabled; }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Messages.Invoke(this, methodName, value) as IEnumerator;
            return routine == null ? null : StartCoroutine(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null)
            {
                EngineLoop.StopCoroutines(this, c => c.routine == routine);
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                EngineLoop.StopCoroutines(this, c => c == routine);
            }
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineLoop.invokes.RemoveAll(i => i.Owner == this);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.invokes.RemoveAll(i => i.Owner == this && i.MethodName == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return EngineLoop.invokes.Any(i => i.Owner == this && i.MethodName == methodName);
        }
    }
}
