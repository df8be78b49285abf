/*
 * Puts a Rigidbody to sleep or wakes it on the Sleep and WakeUp inputs. Each call is passed
 * through DoActionAfterValidation, and no completion output is fired.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsRigidbodyState", Path = "Physics/3D/Parameter", Tooltip = "Switching Rigidbody to the sleep mode and back", Color = "#AEBCFFFF")]
    public class PhysicsRigidbodyState : VSObjectAbstract<Rigidbody>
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
            // A sleeping Rigidbody is not simulated until it is woken, struck or pushed by a
            // force.
            DoActionAfterValidation(() => unityObject.Sleep());
        }

        private void WakeUpHandler()
        {
            DoActionAfterValidation(() => unityObject.WakeUp());
        }
    }
}
