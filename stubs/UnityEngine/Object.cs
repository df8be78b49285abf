// Stand-in for UnityEngine.Object (the Unity engine is not available here): names, Unity's "destroyed equals null",
// deferred Destroy, Instantiate and the FindObjectOfType searches over the objects that live in the stand-in's scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        private static int _nextId;
        private int _instanceId = ++_nextId;
        internal bool destroyed;
        internal bool pendingDestroy;

        public virtual string name { get; set; } = "";
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (o == null && other != null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (IsNull(a) && IsNull(b))
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj.pendingDestroy)
            {
                return;
            }
            if (t > 0f)
            {
                EngineLoop.After(t, () => Destroy(obj));
                return;
            }
            obj.pendingDestroy = true;
            EngineLoop.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                obj.DestroyNow();
            }
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored and the object is always destroyed. Unity refuses
            // to destroy an asset unless this argument is true.
            DestroyImmediate(obj);
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate(original, clone => clone.transform.SetParent(parent, worldPositionStays));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate(original, clone =>
            {
                clone.transform.SetParent(parent, false);
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            });
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, (Action<GameObject>)null);
        }

        // The clone of a GameObject gets its parent and pose (place) before it is activated, so Awake and OnEnable see them.
        private static Object Instantiate(Object original, Action<GameObject> place)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = Clone(original);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so)
                {
                    ScriptableObject.Register(so);
                }
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var cloneGo = sourceGo.CloneHierarchy(map, null);
            cloneGo.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Value is Component).ToList())
            {
                RemapReferences(pair.Value, map);
            }
            place?.Invoke(cloneGo);
            cloneGo.ActivateClone();
            return map[original];
        }

        internal static T Clone<T>(T original) where T : Object
        {
            // MemberwiseClone copies every field, including non-serialized ones. Nested class
            // instances and the elements of copied lists stay shared with the original. Unity's
            // Instantiate copies only serialized data, and copies nested serializable objects by
            // value.
            var copy = (T)original.MemberwiseClone();
            copy._instanceId = ++_nextId;
            copy.destroyed = false;
            copy.pendingDestroy = false;
            DeepCopyCollections(copy);
            return copy;
        }

        private static void DeepCopyCollections(object copy)
        {
            for (var type = copy.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(copy);
                    if (value is Array array)
                    {
                        field.SetValue(copy, array.Clone());
                    }
                    else if (value is System.Collections.IList list && value.GetType().IsGenericType && !field.IsInitOnly)
                    {
                        field.SetValue(copy, Activator.CreateInstance(value.GetType(), list));
                    }
                }
            }
        }

        private static void RemapReferences(Object target, Dictionary<Object, Object> map)
        {
            for (var type = target.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(target);
                    if (value is Object o && !ReferenceEquals(o, null) && map.TryGetValue(o, out var mapped))
                    {
                        field.SetValue(target, mapped);
                    }
                    else if (value is System.Collections.IList list && !(value is Array && value.GetType().GetElementType().IsValueType))
                    {
                        for (var i = 0; i < list.Count; i++)
                        {
                            if (list[i] is Object item && map.TryGetValue(item, out var mappedItem))
                            {
                                list[i] = mappedItem;
                            }
                        }
                    }
                }
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineLoop.gameObjects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                found.AddRange(go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            }
            found.AddRange(ScriptableObject.live.Where(s => !s.destroyed && type.IsInstanceOfType(s)));
            return found.ToArray();
        }
    }
}
