/*
 * Six components each receive one Unity collision message (enter, exit or stay, in 3D or 2D) and
 * pass the collision to every registered callback in registration order. The generic base keeps
 * the callback list and takes callbacks of any parameter type, then checks at run time that they
 * fit its collision type. A mismatch or a duplicate is logged as an error rather than thrown, and
 * removing an unknown callback only logs a warning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen
{
    public class VSCollisionEnterHandler : VSCollisionEventHandler<Collision>
    {
        /// <summary>
        /// Unity calls these message methods by name, so they need no public access or override;
        /// each subclass handles one message only.
        /// </summary>
        void OnCollisionEnter(Collision collision)
        {
            foreach (Action<Collision> subscriber in subscribers)
            {
                subscriber(collision);
            }
        }
    }
    public class VSCollisionExitHandler : VSCollisionEventHandler<Collision>
    {
        void OnCollisionExit(Collision collision)
        {
            foreach (Action<Collision> subscriber in subscribers)
            {
                subscriber(collision);
            }
        }
    }
    public class VSCollisionStayHandler : VSCollisionEventHandler<Collision>
    {
        void OnCollisionStay(Collision collision)
        {
            foreach (Action<Collision> subscriber in subscribers)
            {
                subscriber(collision);
            }
        }
    }

    public class VSCollisionEnter2DHandler : VSCollisionEventHandler<Collision2D>
    {
        void OnCollisionEnter2D(Collision2D collision)
        {
            foreach (Action<Collision2D> subscriber in subscribers)
            {
                subscriber(collision);
            }
        }
    }
    public class VSCollisionExit2DHandler : VSCollisionEventHandler<Collision2D>
    {
        void OnCollisionExit2D(Collision2D collision)
        {
            foreach (Action<Collision2D> subscriber in subscribers)
            {
                subscriber(collision);
            }
        }
    }
    public class VSCollisionStay2DHandler : VSCollisionEventHandler<Collision2D>
    {
        void OnCollisionStay2D(Collision2D collision)
        {
            foreach (Action<Collision2D> subscriber in subscribers)
            {
                subscriber(collision);
            }
        }
    }

    public class VSCollisionEventHandler<T>: MonoBehaviour, IPhysicEventHandler
    {
        protected IList<Action<T>> subscribers = new List<Action<T>>();

        public void RegisterHandler<P>(Action<P> handler)
        {
            // The type test allows contravariance: an Action<object> passes for Collision, while
            // an Action<Collider> fails and is logged.
            if (handler is Action<T>)
            {
                // Contains and Remove compare delegates by method and target, so unregistering
                // needs a delegate for the same method on the same object.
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
                Debug.LogError("[Evrofen VS]: Physics register handler failed, handler parameter is not Collision");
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
                Debug.LogError("[Evrofen VS]: Physics unregister handler failed, handler parameter is not Collision");
            }
        }
    }
}
