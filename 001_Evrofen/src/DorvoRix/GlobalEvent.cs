/*
 * Singleton hub that routes event objects to subscribers by the event's runtime type.
 * Subscribe(object) finds an object's HandlerEvent methods whose single parameter derives from
 * BaseEvent<X> and registers each one under X. Subscribe<T> wraps a plain delegate instead. Both
 * paths store HandlerParameter entries, each holding a WrapHandler that takes the event as object.
 * Unsubscribing only flags an entry; EventRaise calls the live entries and then deletes the
 * flagged ones. BaseEvent<T>.Call reaches the hub through Instance, and OnDisable drops every
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

using Evrofen;

namespace DorvoRix
{
    public class GlobalEvent : MonoBehaviourSingleton<GlobalEvent>
    {
        /* Types */

        [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
        public class ParameterEvent : Attribute
        {
            /// <summary>
            /// EventRaise reads this only when no subscriber list exists for the event type:
            /// Required logs a warning, and other values do nothing. Inherited is true and
            /// EventRaise asks for inherited attributes, so an event subclass picks up its base
            /// class's setting.
            /// </summary>
            public HandlerRequirementType Requirement = HandlerRequirementType.NonRequired;
        }

        /// <summary>
        /// Marks an instance method for Subscribe(object). The method is registered only when it
        /// has exactly one parameter whose class chain tops out at a BaseEvent&lt;X&gt; type.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
        public class HandlerEvent : Attribute { }

        /// <summary>
        /// Subscribe&lt;T&gt; requires the form class X : BaseEvent&lt;X&gt;; Call passes the given
        /// object to the singleton through Instance.
        /// </summary>
        public abstract class BaseEvent<T>
        {
            public static void Call(T data)
            {
                Instance.EventRaise<T>(data);
            }

            /// <summary>
            /// Activator.CreateInstance&lt;T&gt; needs a public parameterless constructor on T and
            /// throws MissingMethodException when there is none.
            /// </summary>
            public static void Call()
            {
                Call( Activator.CreateInstance<T>() );
            }
        }

        /// <summary>
        /// Obligatory has the same value as Required, so the two cannot be told apart at run time.
        /// </summary>
        public enum HandlerRequirementType
        {
            Required,
            NonRequired,
            Multiple,
            Obligatory = Required,
        }

        /// <summary>
        /// Keyed by event type. An unsubscribed entry stays in its list, flagged removed, until the
        /// next raise of that type deletes it. Keys are dropped only in OnDisable.
        /// </summary>
        private Dictionary<Type, List<HandlerParameter>> m_subscribers = new Dictionary<Type, List<HandlerParameter>>();

        /// <summary>
        /// Each matching method becomes one entry. Subscribing the same object twice adds a second
        /// entry per method, so each raise calls that method twice.
        /// </summary>
        public void Subscribe(object eventContainer)
        {
            foreach (KeyValuePair<Type, MethodInfo> HPData in GetHandlerMethods(eventContainer))
            {
                HandlerParameter parameter = new HandlerParameter(eventContainer, HPData.Value);
                Type             eventType = HPData.Key;

                if (m_subscribers.ContainsKey(eventType))
                {
                    m_subscribers[eventType].Add( parameter );
                }
                else
                {
                    m_subscribers.Add( eventType, new List<HandlerParameter> { parameter } );
                }
            }
        }

        /// <summary>
        /// For each handler method, this flags the first live entry with this container and method,
        /// so one call undoes one Subscribe(object). Event types with no list are skipped silently.
        /// </summary>
        public void Unsubscribe(object eventContainer)
        {
            List<KeyValuePair<Type, MethodInfo>> HPdatas = GetHandlerMethods(eventContainer);

            foreach (KeyValuePair<Type, MethodInfo> handlerData in HPdatas)
            {
                if (m_subscribers.ContainsKey(handlerData.Key))
                {
                    HandlerParameter removeParameter = m_subscribers[handlerData.Key].Find(data => (!data.IsRemoved && 
                                                                                                    data.Method == handlerData.Value &&
                                                                                                    data.Container == eventContainer));

                    if (removeParameter != null) removeParameter.Remove();
                }
            }
        }

        /// <summary>
        /// The delegate itself is stored as Container so that Unsubscribe&lt;T&gt; can match it;
        /// Method stays null.
        /// </summary>
        public void Subscribe<T>(Action<T> handler) 
            where T : BaseEvent<T>
        {
            Type             eventType     = typeof(T);
            Action<object>   wrapHandler   = new Action<object>(data => { handler.Invoke((T)data); });
            HandlerParameter parameter     = new HandlerParameter(handler, null, wrapHandler);

            if (m_subscribers.ContainsKey(eventType))
            {
                m_subscribers[eventType].Add(parameter);
            }
            else
            {
                m_subscribers.Add(eventType, new List<HandlerParameter> { parameter });
            }
        }

        /// <summary>
        /// Needs a delegate equal to the subscribed one, meaning the same target and method; it
        /// flags only the first such live entry.
        /// </summary>
        public void Unsubscribe<T>(Action<T> handler)
           where T : BaseEvent<T>
        {
            Type eventType = typeof(T);

            if (m_subscribers.ContainsKey(eventType))
            {
                // IsRemoved must be tested first: Remove nulls Container, and calling Equals on
                // null would throw.
                HandlerParameter removeParameter = m_subscribers[eventType].Find(data => (!data.IsRemoved && data.Container.Equals(handler)));

                if (removeParameter != null)
                {
                    removeParameter.Remove();
                }
                else
                {
                    Debug.LogWarningFormat( "[Evrofen VS]: handler [{0}] for [{1}] not found", handler.Method.Name, eventType.Name );
                }
            }
            else
            {
                Debug.LogWarningFormat("[Evrofen VS]: handlers for [{0}] not found", eventType.Name);
            }
        }

        /* Event hub Methods */

        private void EventRaise<T>(T data)
        {
            // Lookup uses the runtime type of data, not T. data must therefore be non-null, and a
            // handler is reached only when that type equals the key it was subscribed under.
            Type eventType = data.GetType();

            if (m_subscribers.ContainsKey(eventType))
            {
                // Removed entries are collected and deleted after the loop. The loop walks a copy,
                // so a nested raise of the same type may delete entries from the list meanwhile.
                List<HandlerParameter> needToRemove = new List<HandlerParameter>( );
                List<HandlerParameter> parameters = m_subscribers[eventType];

                foreach (HandlerParameter parameter in parameters.ToArray())
                {
                    if (!parameter.IsRemoved)
                    {
                        // A handler that subscribes to the same event type during a raise is first
                        // called on the next raise.
                        parameter.WrapHandler(data);
                    }
                    else
                    {
                        needToRemove.Add(parameter);
                    }
                }

                // optimization of garbage

                foreach (HandlerParameter parameter in needToRemove)
                {
                    // HandlerParameter does not override Equals, so Remove compares references and
                    // deletes exactly the flagged entries.
                    parameters.Remove(parameter);
                }
            }
            else // trigger - empty
            {
                // Reached only when the type has had no subscriber since the last OnDisable; a
                // list emptied by unsubscribing produces no warning.
                object[] attributes = eventType.GetCustomAttributes(typeof(ParameterEvent), true);

                if (attributes.Length > 0)
                {
                    switch (((ParameterEvent)attributes[0]).Requirement)
                    {
                        case HandlerRequirementType.Required:
                            Debug.LogWarningFormat("[Evrofen VS]: handlers for [{0}] not found", eventType.Name);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// With these flags, GetMethods returns public and non-public instance methods but not
        /// private methods declared on base classes. Static methods, and methods with other than
        /// one parameter, are skipped.
        /// </summary>
        private List<KeyValuePair<Type, MethodInfo>> GetHandlerMethods(object eventContainer)
        {
            List <KeyValuePair<Type, MethodInfo>> results = new List<KeyValuePair<Type, MethodInfo>>();

            foreach (MethodInfo methodInfo in eventContainer.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object[] attributes = methodInfo.GetCustomAttributes(typeof(HandlerEvent), true);

                if (attributes.Length > 0)
                {
                    ParameterInfo[] paramInfos = methodInfo.GetParameters();

                    if (paramInfos.Length == 1) 
                    {
                        Type paramInfoType = paramInfos[0].ParameterType;

                        // Climbs to the class directly below object. For example, a parameter of
                        // type Hit, where Hit : BaseEvent<Hit>, stops at BaseEvent<Hit> and yields
                        // the key Hit.
                        while (paramInfoType.BaseType != null && paramInfoType.BaseType != typeof(object))
                        {
                            paramInfoType = paramInfoType.BaseType;
                        }

                        if (paramInfoType.IsGenericType && paramInfoType.GetGenericTypeDefinition() == typeof(BaseEvent<>))
                        {
                            Type eventType = paramInfoType.GetGenericArguments()[0];

                            results.Add(new KeyValuePair<Type, MethodInfo>(eventType, methodInfo));
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Drops every subscription, so containers and delegates must subscribe again after the
        /// component is re-enabled.
        /// </summary>
        private void OnDisable()
        {
            foreach (Type eventType in m_subscribers.Keys)
            {
                m_subscribers[eventType].Clear();
            }

            m_subscribers.Clear();
        }

        /// <summary>
        /// One subscription: Container and Method identify it for unsubscribing, and WrapHandler
        /// receives the event as object.
        /// </summary>
        private class HandlerParameter
        {
            public object      Container { get; private set; }
            public MethodInfo  Method    { get; private set; }
            public Action<object> WrapHandler { get; private set; }

            private bool _isRemoved;
            public bool IsRemoved
            {
                get
                {
                    return _isRemoved;
                }
            }

            public HandlerParameter(object container, 
                     MethodInfo method, 
                     Action<object> wrapHandler)
            {
                this.Method = method;
                this.WrapHandler = wrapHandler;
                this.Container = container;
            }

            /// <summary>
            /// Builds WrapHandler by closing MakeHandlerDelegate over the handler's parameter type
            /// through reflection, because that type is known only at run time.
            /// </summary>
            public HandlerParameter(object container, MethodInfo method)
            {
                this.Method    = method;
                this.Container = container;

                MethodInfo genericMethod = GetType().GetMethod( "MakeHandlerDelegate", BindingFlags.NonPublic | BindingFlags.Instance );
                Type       eventType     = method.GetParameters( )[0].ParameterType;

                MethodInfo typed_MakeHandlerDelegate = genericMethod.MakeGenericMethod( eventType );

                WrapHandler = (Action<object>)typed_MakeHandlerDelegate.Invoke( this, new object[2] { container, method } );
            }

            /// <summary>
            /// Binds by method name on target. The 'as' cast passes null to the handler if the
            /// raised object is not a T.
            /// </summary>
            private Action<object> MakeHandlerDelegate<T>(object target, MethodInfo method)
                where T : class
            {
                Action<T> methodAction = (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), target, method.Name);

                return data => { methodAction(data as T); };
            }

            /// <summary>
            /// Clears the references so that a removed entry no longer holds its container or
            /// delegate while it waits in the list.
            /// </summary>
            public void Remove()
            {
                this._isRemoved  = true;
                this.Container   = null;
                this.Method      = null;
                this.WrapHandler = null;
            }
        }
    }
}
