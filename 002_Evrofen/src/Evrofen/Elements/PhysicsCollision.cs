/*
 * Connects a game object's 3D collision callbacks to the Enter, Exit and Stay handlers inherited
 * from PhysicsEventsAbstract by registering them with VSPhysics under unityObject. Subscribe and
 * Unsubscribe both run their loop inside DoActionAfterValidation. Each walks the event types
 * returned by Events.GetEvents() and picks the handler that matches each type, so only the chosen
 * events reach the graph.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsCollision", Path = "Physics/3D/Events", Tooltip = "Subscribe a game object on 3D collision events", Color = "#AEBCFFFF")]
    public class PhysicsCollision : PhysicsEventsAbstract<Collision>
    {
        protected override void Subscribe()
        {
            DoActionAfterValidation(() =>
            {
                // Only the types listed by Events are hooked up. A type other than Enter, Exit or
                // Stay falls through the switch and is ignored.
                foreach (VSPhysics.PhysicsEventType eventType in Events.GetEvents())
                {
                    switch (eventType)
                    {
                        case VSPhysics.PhysicsEventType.Enter:
                            VSPhysics.RegisterHandler(unityObject, VSPhysics.PhysicsEventType.Enter, EnterHandler);
                            break;
                        case VSPhysics.PhysicsEventType.Exit:
                            VSPhysics.RegisterHandler(unityObject, VSPhysics.PhysicsEventType.Exit, ExitHandler);
                            break;
                        case VSPhysics.PhysicsEventType.Stay:
                            VSPhysics.RegisterHandler(unityObject, VSPhysics.PhysicsEventType.Stay, StayHandler);
                            break;
                    }
                }
            });
        }

        protected override void Unsubscribe()
        {
            DoActionAfterValidation(() =>
            {
                // The list is read again here, so handlers are removed for the types listed at
                // unsubscribe time. If Events changed after Subscribe, the removed set differs
                // from the registered one.
                foreach (VSPhysics.PhysicsEventType eventType in Events.GetEvents())
                {
                    switch (eventType)
                    {
                        case VSPhysics.PhysicsEventType.Enter:
                            VSPhysics.UnregisterHandler(unityObject, VSPhysics.PhysicsEventType.Enter, EnterHandler);
                            break;
                        case VSPhysics.PhysicsEventType.Exit:
                            VSPhysics.UnregisterHandler(unityObject, VSPhysics.PhysicsEventType.Exit, ExitHandler);
                            break;
                        case VSPhysics.PhysicsEventType.Stay:
                            VSPhysics.UnregisterHandler(unityObject, VSPhysics.PhysicsEventType.Stay, StayHandler);
                            break;
                    }
                }
            });
        }
    }
}
