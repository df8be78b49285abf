/*
 * Recycles GameObjects through a singleton that keeps a queue of inactive objects per group name.
 * Create takes the next queued object from the group named after the prefab, or instantiates the
 * prefab when that group has none. Destroy deactivates an object and enqueues it under the group
 * it is given. An object is reused only if the group passed to Destroy equals the prefab's name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen
{
	public class PoolObjectManager : MonoBehaviourSingleton<PoolObjectManager>
	{
        public GameObject Create(GameObject prefab)
        {
            // A pooled object comes back inactive, and keeps its old parent unless Destroy reset
            // it; the caller activates it.
            GameObject poolObj = GetFromPool(prefab.name);
            if (poolObj == null)
            {
                poolObj = Instantiate(prefab);
            }
            return poolObj;
        }

        public GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject poolObj = Create(prefab);
            poolObj.transform.position = position;
            poolObj.transform.rotation = rotation;
            return poolObj;
        }

        public void Destroy(string group, GameObject obj, bool resetParent = true)
        {
            obj.SetActive(false);
            if (resetParent)
            {
                obj.transform.SetParent(null);
            }
            SetToPool(group, obj);
        }

        public void Clear(string group)
        {
            if (_poolCache.ContainsKey(group))
            {
                var t = _poolCache[group];
                while (t.Count > 0)
                {
                    // This one-argument Destroy is Unity's Object.Destroy, not the pooling
                    // overload, so queued objects are destroyed for good; the emptied queue stays
                    // in the dictionary.
                    Destroy(t.Dequeue());
                }
            }
        }

        public void Clear()
        {
            foreach (var item in _poolCache.Keys)
            {
                var t = _poolCache[item];
                while (t.Count > 0)
                {
                    Destroy(t.Dequeue());
                }
            }
            _poolCache.Clear();
        }

        private GameObject GetFromPool(string group)
        {
            if (_poolCache.ContainsKey(group))
            {
                Queue<GameObject> queue = _poolCache[group];
                if (queue.Count > 0)
                {
                    return queue.Dequeue();
                }
                return null;
            }
            return null;
        }

        private void SetToPool(string group, GameObject obj)
        {
            if (!_poolCache.ContainsKey(group))
            {
                _poolCache.Add(group, new Queue<GameObject>());
            }
            _poolCache[group].Enqueue(obj);
        }

        private void OnDestroy()
        {
            Clear();
        }

        //名字 队列
        Dictionary<string, Queue<GameObject>> _poolCache = new Dictionary<string, Queue<GameObject>>();
    }
}
