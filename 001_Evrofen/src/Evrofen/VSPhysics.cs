/*
 * Lets code attach callbacks for trigger and collision messages to a GameObject without preparing
 * it, because the matching forwarding component is added the first time it is needed. Each public
 * overload picks a component type from the callback's parameter type and the event kind. It then
 * calls a generic helper that finds or adds that component and hands the callback over through
 * IPhysicEventHandler. Unregistering never adds a component. Problems, such as a target that is
 * not a GameObject, are logged as errors and not thrown.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Evrofen
{
    public class VSPhysics
    {
        /// <summary>
        /// Selects which message the callback follows: the start, the end or the continuation of a
        /// contact or trigger overlap.
        /// </summary>
        public enum PhysicsEventType
        {
            Enter,
            Exit,
            Stay,
        }

        /// <summary>
        /// Collider callbacks go to the trigger components, since trigger messages pass the other
        /// Collider. A value outside the enum falls to default and does nothing.
        /// </summary>
        public static void RegisterHandler(Object target, PhysicsEventType eventType, Action<Collider> handler)
        {
            switch (eventType)
            {
                case PhysicsEventType.Enter:
                    RegisterHandler<VSTriggerEnterHandler, Collider>(target, handler);
                    break;
                case PhysicsEventType.Exit:
                    RegisterHandler<VSTriggerExitHandler, Collider>(target, handler);
                    break;
                case PhysicsEventType.Stay:
                    RegisterHandler<VSTriggerStayHandler, Collider>(target, handler);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Collision callbacks go to the 3D collision components, which receive contact data rather
        /// than a collider.
        /// </summary>
        public static void RegisterHandler(Object target, PhysicsEventType eventType, Action<Collision> handler)
        {
            switch (eventType)
            {
                case PhysicsEventType.Enter:
                    RegisterHandler<VSCollisionEnterHandler, Collision>(target, handler);
                    break;
                case PhysicsEventType.Exit:
                    RegisterHandler<VSCollisionExitHandler, Collision>(target, handler);
                    break;
                case PhysicsEventType.Stay:
                    RegisterHandler<VSCollisionStayHandler, Collision>(target, handler);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The 2D overloads mirror the 3D ones, with Collider2D for triggers and Collision2D for
        /// contacts.
        /// </summary>
        public static void RegisterHandler(Object target, PhysicsEventType eventType, Action<Collider2D> handler)
        {
            switch (eventType)
            {
                case PhysicsEventType.Enter:
                    RegisterHandler<VSTriggerEnter2DHandler, Collider2D>(target, handler);
                    break;
                case PhysicsEventType.Exit:
                    RegisterHandler<VSTriggerExit2DHandler, Collider2D>(target, handler);
                    break;
                case PhysicsEventType.Stay:
                    RegisterHandler<VSTriggerStay2DHandler, Collider2D>(target, handler);
                    break;
                default:
                    break;
            }
        }

        public static void RegisterHandler(Object target, PhysicsEventType eventType, Action<Collision2D> handler)
        {
            switch (eventType)
            {
                case PhysicsEventType.Enter:
                    RegisterHandler<VSCollisionEnter2DHandler, Collision2D>(target, handler);
                    break;
                case PhysicsEventType.Exit:
                    RegisterHandler<VSCollisionExit2DHandler, Collision2D>(target, handler);
                    break;
                case PhysicsEventType.Stay:
                    RegisterHandler<VSCollisionStay2DHandler, Collision2D>(target, handler);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removal uses the same mapping as registration, so the event type must match the one used
        /// to register.
        /// </summary>
        public static void UnregisterHandler(Object target, PhysicsEventType eventType, Action<Collider> handler)
        {
            switch (eventType)
            {
                case PhysicsEventType.Enter:
                    UnregisterHandler<VSTriggerEnterHandler, Collider>(target, handler);
                    break;
                case PhysicsEventType.Exit:
                    UnregisterHandler<VSTriggerExitHandler, Collider>(target, handler);
                    break;
                case PhysicsEventType.Stay:
                    UnregisterHandler<VSTriggerStayHandler, Collider>(target, handler);
                    break;
                default:
                    break;
            }
        }

        public static void UnregisterHandler(Object target, PhysicsEventType eventType, Action<Collision> handler)
        {
            switch (eventType)
            {
                case PhysicsEventType.Enter:
                    UnregisterHandler<VSCollisionEnterHandler, Collision>(target, handler);
                    break;
                case PhysicsEventType.Exit:
                    UnregisterHandler<VSCollisionExitHandler, Collision>(target, handler);
                    break;
                case PhysicsEventType.Stay:
                    UnregisterHandler<VSCollisionStayHandler, Collision>(target, handler);
                    break;
                default:
                    break;
            }
        }

        public static void UnregisterHandler(Object target, PhysicsEventType eventType, Action<Collider2D> handler)
        {
            switch (eventType)
            {
                case PhysicsEventType.Enter:
                    UnregisterHandler<VSTriggerEnter2DHandler, Collider2D>(target, handler);
                    break;
                case PhysicsEventType.Exit:
                    UnregisterHandler<VSTriggerExit2DHandler, Collider2D>(target, handler);
                    break;
                case PhysicsEventType.Stay:
                    UnregisterHandler<VSTriggerStay2DHandler, Collider2D>(target, handler);
                    break;
                default:
                    break;
            }
        }

        public static void UnregisterHandler(Object target, PhysicsEventType eventType, Action<Collision2D> handler)
        {
            switch (eventType)
            {
                case PhysicsEventType.Enter:
                    UnregisterHandler<VSCollisionEnter2DHandler, Collision2D>(target, handler);
                    break;
                case PhysicsEventType.Exit:
                    UnregisterHandler<VSCollisionExit2DHandler, Collision2D>(target, handler);
                    break;
                case PhysicsEventType.Stay:
                    UnregisterHandler<VSCollisionStay2DHandler, Collision2D>(target, handler);
                    break;
                default:
                    break;
            }
        }

        //T is impliment of IPhysicEventHandler
        private static void RegisterHandler<T, P>(Object target, Action<P> handler) where T : Component
        {
            // Only a GameObject is accepted; passing a Component, such as the Collider itself,
            // fails this cast and is logged.
            GameObject go = target as GameObject;
            if (go != null)
            {
                // The constraint only requires Component, so this cast throws InvalidCastException
                // for a type without IPhysicEventHandler. Every overload above passes a type that
                // has it.
                IPhysicEventHandler eventHandler = (IPhysicEventHandler)go.GetComponent<T>();
                // Comparing as UnityEngine.Object uses Unity's null check, which also treats a
                // destroyed component as missing; a plain null test on the interface would not.
                if ((eventHandler as Object) == null)
                {
                    // One forwarding component per message type and GameObject holds all of its
                    // callbacks, and later registrations reuse it.
                    eventHandler = (IPhysicEventHandler)go.AddComponent<T>();
                }
                // The handler keeps its declared parameter type P, and the component checks at run
                // time that it matches.
                eventHandler.RegisterHandler(handler);
            }
            else
            {
                Debug.LogError("[Evrofen VS]: Physics register handler failed, target is not GameObject");
            }
        }

        private static void UnregisterHandler<T, P>(Object target, Action<P> handler) where T : Component
        {
            GameObject go = target as GameObject;
            if (go != null)
            {
                // Unlike registration, a missing component is only reported, never created.
                IPhysicEventHandler eventHandler = (IPhysicEventHandler)go.GetComponent<T>();
                if (eventHandler != null)
                {
                    eventHandler.UnregisterHandler(handler);
                }
                else
                {
                    Debug.LogError("[Evrofen VS]: Physics unregister handler failed, delegate not found in target");
                }
            }
            else
            {
                Debug.LogError("[Evrofen VS]: Physics register handler failed, target is not GameObject");
            }
        }
    }

}
