/*
 * Hooks a game object's 3D trigger callbacks, which carry the other Collider, to the Enter, Exit
 * and Stay handlers from PhysicsEventsAbstract. It registers them with VSPhysics under
 * unityObject. Subscribe and Unsubscribe walk Events.GetEvents() and pick the matching handler for
 * each type. Here the loops run directly, with no DoActionAfterValidation step.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsTrigger", Path = "Physics/3D/Events", Tooltip = "Subscribe a game object on 3D trigger events", Color = "#AEBCFFFF")]
    public class PhysicsTrigger : PhysicsEventsAbstract<Collider>
    {
        protected override void Subscribe()
        {
            // Types other than Enter, Exit or Stay fall through the switch and stay unregistered.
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
        }

        protected override void Unsubscribe()
        {
            // The list is read afresh here, so what gets removed follows the current Events rather
            // than what Subscribe registered.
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
        }
    }
}
