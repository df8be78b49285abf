/*
 * Six components each receive one Unity trigger message (enter, exit or stay, in 3D or 2D) and
 * pass the other collider to every registered callback in registration order. The generic base
 * accepts callbacks of any parameter type and keeps only those that fit its collider type. It logs
 * duplicates, mismatches and unknown removals instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen
{
    public class VSTriggerEnterHandler : VSTriggerEventHandler<Collider>
    {
        /// <summary>
        /// Unity calls this when a trigger overlap starts, and the argument is the other collider
        /// involved.
        /// </summary>
        void OnTriggerEnter(Collider collider)
        {
            foreach (Action<Collider> subscriber in subscribers)
            {
                subscriber(collider);
            }
        }
    }
    public class VSTriggerExitHandler : VSTriggerEventHandler<Collider>
    {
        void OnTriggerExit(Collider collider)
        {
            foreach (Action<Collider> subscriber in subscribers)
            {
                subscriber(collider);
            }
        }
    }
    public class VSTriggerStayHandler : VSTriggerEventHandler<Collider>
    {
        /// <summary>
        /// Stay messages repeat on physics steps while the overlap lasts, so each callback runs
        /// many times for one contact.
        /// </summary>
        void OnTriggerStay(Collider collider)
        {
            foreach (Action<Collider> subscriber in subscribers)
            {
                subscriber(collider);
            }
        }
    }

    public class VSTriggerEnter2DHandler : VSTriggerEventHandler<Collider2D>
    {
        void OnTriggerEnter2D(Collider2D collider)
        {
            foreach (Action<Collider2D> subscriber in subscribers)
            {
                subscriber(collider);
            }
        }
    }
    public class VSTriggerExit2DHandler : VSTriggerEventHandler<Collider2D>
    {
        void OnTriggerExit2D(Collider2D collider)
        {
            foreach (Action<Collider2D> subscriber in subscribers)
            {
                subscriber(collider);
            }
        }
    }
    public class VSTriggerStay2DHandler : VSTriggerEventHandler<Collider2D>
    {
        void OnTriggerStay2D(Collider2D collider)
        {
            foreach (Action<Collider2D> subscriber in subscribers)
            {
                subscriber(collider);
            }
        }
    }

    public class VSTriggerEventHandler<T> : MonoBehaviour, IPhysicEventHandler
    {
        protected List<Action<T>> subscribers = new List<Action<T>>();

        public void RegisterHandler<P>(Action<P> handler)
        {
            // The type test admits contravariant delegates: an Action<Component> fits Collider,
            // while an Action<Collision> is rejected and logged.
            if (handler is Action<T>)
            {
                // Contains and Remove compare delegates by method and target, so a separately
                // written lambda with the same body counts as a different handler.
                if (!subscribers.Contains(handler as Action<T>))
                {
                    subscribers.Add(handler as Action<T>);
                }
                else
                {
                    Debug.LogError("[Evrofen VS]: Physics register handler failed, handler already exist");
                }
            }
            else
            {
                Debug.LogError("[Evrofen VS]: Physics register handler failed, handler parameter is not Collider");
            }
        }

        public void UnregisterHandler<P>(Action<P> handler)
        {
            if (handler is Action<T>)
            {
                if (subscribers.Contains(handler as Action<T>))
                {
                    subscribers.Remove(handler as Action<T>);
                }
                else
                {
                    Debug.LogWarning("[Evrofen VS]: Physics unregister handler failed, handler is not exist");
                }
            }
            else
            {
                Debug.LogError("[Evrofen VS]: Physics unregister handler failed, handler parameter is not Collider");
            }
        }
    }
}
