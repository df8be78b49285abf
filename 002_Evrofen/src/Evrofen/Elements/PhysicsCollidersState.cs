/*
 * Enables or disables every Collider in the components collection supplied by PhysicSetAbstract,
 * using either the value passed in or the InternalValue field.
 */
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsCollidersState", Path = "Physics/3D/Parameter", Tooltip = "Enable or disable all Colliders in GameObject", Color = "#AEBCFFFF")]
    public class PhysicsCollidersState : PhysicSetAbstract<Collider, bool>
    {
        public bool InternalValue;

        protected override bool GetInternalValue()
        {
            return InternalValue;
        }

        protected override void SetValueToParam(bool value)
        {
            // Every collider gets the same flag, and an empty collection changes nothing.
            foreach (Collider component in components)
            {
                component.enabled = value;
            }
        }
    }
}
