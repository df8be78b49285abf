/*
 * Connects a game object's 2D collision events to the inherited Enter, Exit and Stay handlers
 * through VSPhysics. Subscribe and Unsubscribe walk the same Events.GetEvents() list and map each
 * event type to the same handler method. As long as Events is unchanged in between, an unsubscribe
 * therefore removes what the matching subscribe registered.
 */
using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Registers the Enter, Exit and Stay collision handlers chosen in Events for unityObject.
    /// </summary>
    [ElementDefinition(Name = "PhysicsCollision2D", Path = "Physics/2D/Events", Tooltip = "Subscribe a game object on 2D collision events", Color = "#AEBCFFFF")]
    public class PhysicsCollision2D : PhysicsEventsAbstract<Collision2D>
    {
        protected override void Subscribe()
        {
            foreach (var physicsEvent in Events.GetEvents())
            {
                // Event types other than Enter, Exit and Stay fall through the switch and register
                // nothing.
                switch (physicsEvent)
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
        }

        protected override void Unsubscribe()
        {
            // Must stay case for case in step with Subscribe. A type or handler present in one but
            // not the other would leave a registration behind, or ask to remove one that was never
            // made.
            foreach (var physicsEvent in Events.GetEvents())
            {
                switch (physicsEvent)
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
        }
    }
}
