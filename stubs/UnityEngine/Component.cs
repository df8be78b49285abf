// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (the Unity engine is not available here): the
// lifecycle messages (Awake, OnEnable, Start, OnDisable, OnDestroy) called by name as Unity does, and coroutines.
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
            return EngineLoop.StartCoroutine(this, routine);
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
    }
}
