/*
 * Serializable reference to a scene object by Id, resolved lazily through the DiagramController
 * singleton's GetObject and cached on the instance; Get<T> builds on Obj to reach a GameObject or
 * one of its components. The global using makes the VSCore alias available in every file of the
 * compilation.
 */
global using VSCore = DorvoRix;
using System;
using UnityEngine;

namespace Evrofen
{
    [Serializable]
    public class VSObject
    {
        public string HolderId;
        public string Id;

        private UnityEngine.Object _obj;
        /// <summary>
        /// Set after a failed lookup, so later reads return null without asking again; nothing in
        /// this class resets it.
        /// </summary>
        private bool _objNotFinded;
        public UnityEngine.Object Obj
        {
            get
            {
                // Unity's overloaded == also treats a destroyed object as null, so a cached object
                // that has since been destroyed triggers a fresh lookup unless a lookup has
                // already failed.
                if (_obj == null && ! _objNotFinded)
                {
                    _obj = MonoBehaviourSingleton<VSCore.DiagramController>.Instance.GetObject(Id);
                    if (_obj == null)
                    {
                        _objNotFinded = true;
                    }
                }

                return _obj;
            }
        }

        /// <summary>
        /// The object itself when it is a T, the component T of its GameObject (or the GameObject
        /// of a component), else null.
        /// </summary>
        public T Get<T>() where T : UnityEngine.Object
        {
            var obj = Obj;
            if (obj == null || obj is T)
            {
                return obj as T;
            }
            var gameObject = obj as GameObject ?? (obj as Component)?.gameObject;
            if (gameObject == null)
            {
                return null;
            }
            // For example, if Obj is a Transform and T is Rigidbody, this returns the Rigidbody on
            // that Transform's GameObject, or null.
            return typeof(T) == typeof(GameObject) ? gameObject as T : gameObject.GetComponent(typeof(T)) as T;
        }

        public VSObject() { }
        public VSObject(UnityEngine.Object obj)
        {
            _obj = obj;
        }

        public override string ToString()
        {
            string objName = "Null";
            string objType = "Null";

            if (Obj != null)
            {
                objName = Obj.name;
                objType = Obj.GetType().Name;
            }

            return "VSObject: [Name] = {0}, [Type] = {1} ".Fmt(objName, objType);
        }
    }
}
