// Stand-in for UnityEngine.ScriptableObject (the Unity engine is not available here): CreateInstance (also by Type)
// runs the constructor, then Awake and OnEnable; Destroy runs OnDisable and OnDestroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> live = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogWarning("Instance of " + (type == null ? "<null>" : type.Name) + " couldn't be created because there is no script with that name.");
                return null;
            }
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Register(instance);
            return instance;
        }

        internal static void Register(ScriptableObject instance)
        {
            live.Add(instance);
            Messages.Send(instance, "Awake", null);
            Messages.Send(instance, "OnEnable", null);
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            Messages.Send(this, "OnDisable", null);
            Messages.Send(this, "OnDestroy", null);
            live.Remove(this);
            base.DestroyNow();
        }
    }
}
