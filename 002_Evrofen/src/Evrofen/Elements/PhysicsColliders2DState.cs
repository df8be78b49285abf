/*
 * Sets enabled on every Collider2D in the inherited components collection to one boolean, and
 * through GetInternalValue gives the base class InternalValue as its internal value.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsColliders2DState", Path = "Physics/2D/Parameter", Tooltip = "Enable or disable all Collider2D in GameObjectt", Color = "#AEBCFFFF")]
    public class PhysicsColliders2DState : PhysicSetAbstract<Collider2D, bool>
    {
        public bool InternalValue;

        protected override bool GetInternalValue()
        {
            return InternalValue;
        }

        protected override void SetValueToParam(bool value)
        {
            foreach (var collider2D in components)
            {
                collider2D.enabled = value;
            }
        }
    }
}
