// Stand-in for UnityEngine.GameObject (the Unity engine is not available here): components, hierarchy through
// Transform, active state with Awake/OnEnable/OnDisable as Unity calls them, tags, layers, Find and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transformType = components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform);
            AttachComponent((Component)Activator.CreateInstance(transformType, true));
            EngineLoop.gameObjects.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws a UnityException when the tag
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, whereas Unity only accepts layers from 0 to 31 and
        /// logs an error for others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                var parent = transform.parent;
                return _activeSelf && !destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            var was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy)
            {
                PropagateActive(activeInHierarchy);
            }
        }

        /// <summary>Activates or deactivates this object's components and those of its children that are active themselves.</summary>
        internal void PropagateActive(bool active)
        {
            foreach (var component in components.ToList())
            {
                if (active)
                {
                    component.Activate();
                }
                else
                {
                    component.Deactivate();
                }
            }
            foreach (var child in transform.children.ToList())
            {
                if (child.gameObject._activeSelf)
                {
                    child.gameObject.PropagateActive(active);
                }
            }
        }

        private void AttachComponent(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType.IsAbstract)
            {
                Debug.LogError("Cannot add component of abstract type " + componentType.Name);
                return null;
            }
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var type in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                {
                    if (type != null && GetComponent(type) == null)
                    {
                        AddComponent(type);
                    }
                }
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                {
                    var rect = (RectTransform)Activator.CreateInstance(componentType, true);
                    rect.CopyFrom(transform);
                    components[0] = rect;
                    rect.gameObject = this;
                }
                return transform;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(component);
            if (activeInHierarchy)
            {
                component.Activate();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents(type));
            foreach (var child in transform.children)
            {
                child.gameObject.CollectInChildren(type, includeInactive, found);
            }
        }

        /// <summary>
        /// This walk ignores active state and returns the first match up the chain, even on an
        /// inactive object, whereas Unity's GetComponentInParent without includeInactive skips
        /// inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var component = t.gameObject.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
            {
                // No message reaches an inactive GameObject.
                return;
            }
            var received = false;
            foreach (var component in components.ToList())
            {
                if (component is MonoBehaviour && !component.destroyed)
                {
                    received |= Messages.Send(component, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            var path = name.Split('/');
            foreach (var go in EngineLoop.gameObjects.ToList())
            {
                if (go.activeInHierarchy && go.name == path[path.Length - 1] && MatchesPath(go.transform, path))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool MatchesPath(Transform t, string[] path)
        {
            for (var i = path.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (i == 0 && path[0] == "")
                {
                    return t == null;
                }
                if (t == null || t.name != path[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        /// <summary>
        /// A tag that is not defined just gives an empty array here, and so null from
        /// FindGameObjectWithTag, whereas Unity throws a UnityException for such a tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.gameObjects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map, Transform parent)
        {
            var clone = new GameObject(name);
            clone._activeSelf = false;
            clone.tag = tag;
            clone.layer = layer;
            map[this] = clone;
            clone.components.Clear();
            foreach (var component in components)
            {
                var copy = Clone(component);
                copy.gameObject = clone;
                copy.ResetLifecycle();
                clone.components.Add(copy);
                map[component] = copy;
            }
            clone.transform.AttachClone(parent);
            foreach (var child in transform.children)
            {
                var childClone = child.gameObject.CloneHierarchy(map, clone.transform);
                childClone._activeSelf = child.gameObject._activeSelf;
            }
            clone.cloneActive = _activeSelf;
            return clone;
        }

        private bool cloneActive;

        internal void ActivateClone()
        {
            SetActive(cloneActive);
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            foreach (var child in transform.children.ToList())
            {
                child.gameObject.DestroyNow();
            }
            var wasActive = activeInHierarchy;
            foreach (var component in components.ToList())
            {
                component.Teardown(wasActive);
            }
            transform.ResetHierarchy(null);
            EngineLoop.gameObjects.Remove(this);
            base.DestroyNow();
        }
    }
}
