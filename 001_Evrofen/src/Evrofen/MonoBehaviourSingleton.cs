using System;
using UnityEngine;

namespace Evrofen
{
    /// <summary>
    ///     Inherit from this base class to create a singleton.
    ///     e.g. public class MySingleton : MonoBehaviourSingleton<MySingleton> { }
    /// </summary>
    public abstract partial class MonoBehaviourSingleton<T> : MonoBehaviour where T : UnityEngine.Object
    {
        static T _instance;
        /// <summary>
        /// Set in Awake, else looked up lazily with FindObjectOfType and cached. It stays null, and the search
        /// repeats, while no instance exists. A destroyed instance compares equal to null, which
        /// triggers a new search.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            _instance = this as T;
        }
    }
}
