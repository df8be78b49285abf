/*
 * Base for elements that report physics events on a GameObject. Subclasses implement Subscribe and
 * Unsubscribe to hook their own event source, and the Enter, Exit and Stay handlers pass event
 * data unchanged to the matching outputs. Subscription starts in Start when SubscribeOnStart is
 * set, and the Stop and Resume inputs unsubscribe and resubscribe later. GetOutputPoints exposes
 * only the outputs whose event types the Events definition enables.
 */
using System.Collections.Generic;
using System.Reflection;
using DorvoRix;
using DorvoRix.Extensions;
using DorvoRix.Variables;
using static Evrofen.VSPhysics;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class PhysicsEventsAbstract<EventDataType> : VSObjectAbstract<GameObject>, IOutputPointParse
    {
        public PhysicsEventsDefinition Events;

        public INPUT_POINT Stop = new INPUT_POINT();
        public INPUT_POINT Resume = new INPUT_POINT();

        public OUTPUT_POINT<EventDataType> Enter = new OUTPUT_POINT<EventDataType>();
        public OUTPUT_POINT<EventDataType> Exit = new OUTPUT_POINT<EventDataType>();
        public OUTPUT_POINT<EventDataType> Stay = new OUTPUT_POINT<EventDataType>();

        public bool SubscribeOnStart = true;

        public override void Constructor()
        {
            Stop.Handler = Unsubscribe;
            Resume.Handler = Subscribe;
        }

        /// <summary>
        /// With SubscribeOnStart false, no events are reported until Resume fires.
        /// </summary>
        protected void Start()
        {
            if(SubscribeOnStart)
            {
                Subscribe();
            }
        }

        protected void EnterHandler(EventDataType collider)
        {
            Enter.Execute(collider);
        }

        protected void ExitHandler(EventDataType collider)
        {
            Exit.Execute(collider);
        }
        protected void StayHandler(EventDataType collider)
        {
            Stay.Execute(collider);
        }

        protected abstract void Subscribe();
        protected abstract void Unsubscribe();

        /// <summary>
        /// Keys match the output field names; event types the switch does not match add no point.
        /// </summary>
        public Dictionary<string, object> GetOutputPoints()
        {
            var points = new Dictionary<string, object>();
            var list = Events.GetEvents();
            foreach (var item in list)
            {
                switch (item)
                {
                    case PhysicsEventType.Enter:
                        points.Add("Enter", Enter);
                        break;
                    case PhysicsEventType.Exit:
                        points.Add("Exit", Exit);
                        break;
                    case PhysicsEventType.Stay:
                        points.Add("Stay", Stay);
                        break;
                }
            }
            return points;
        }
    }
}
