/*
 * Puts a Rigidbody2D to sleep or wakes it on the Sleep and WakeUp inputs. Each call is passed
 * through DoActionAfterValidation, and no completion output is fired.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsRigidbody2DState", Path = "Physics/2D/Parameter", Tooltip = "Switching Rigidbody2D to the sleep mode and back", Color = "#AEBCFFFF")]
    public class PhysicsRigidbody2DState : VSObjectAbstract<Rigidbody2D>
    {
        public INPUT_POINT Sleep = new INPUT_POINT();

        public INPUT_POINT WakeUp = new INPUT_POINT();

        public override void Constructor()
        {
            Sleep.Handler = SleepHandler;
            WakeUp.Handler = WakeUpHandler;
        }

        private void SleepHandler()
        {
            // A sleeping body is left out of the simulation until it is woken, struck or moved by
            // a force.
            DoActionAfterValidation(() => unityObject.Sleep());
        }

        private void WakeUpHandler()
        {
            DoActionAfterValidation(() => unityObject.WakeUp());
        }
    }
}
