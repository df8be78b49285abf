/*
 * Base ScriptableObject for diagram elements: Initialize stores a MonoBehaviour that subclasses
 * read as CoroutineHost, and Constructor is an empty overridable hook.
 */
using System;
using UnityEngine;

namespace DorvoRix
{
    public abstract class Element : ScriptableObject
    {
        [NonSerialized]
        private MonoBehaviour _diagramHost;

        protected MonoBehaviour CoroutineHost
        {
            get { return _diagramHost; }
        }

        public void Initialize(MonoBehaviour host)
        {
            _diagramHost = host;
        }

        public virtual void Constructor() { }
    }
}
