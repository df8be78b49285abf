/*
 * Caches one component of a given type from the wrapped GameObject and runs actions only when that
 * component is found. The cache is cleared and refilled whenever the object changes, checked again
 * in Start, and checked once more before each action run through DoActionAfterValidation.
 */
using System;
using UnityEngine;
using DorvoRix;
using DorvoRix.Extensions;
using DorvoRix.Variables;

namespace Evrofen.Elements
{
    public abstract class GameObjectComponentAbstract<СacheComponent> : VSObjectAbstract<GameObject> where СacheComponent : Component
    {
        protected СacheComponent cacheComponent;

        public override void Constructor()
        {
            //Validate object every time when object changes
            UnityObject.AddChangedEventHandler(() => {
                cacheComponent = null;
                Validation();
            });
        }

        protected virtual void Start()
        {
            Validation();
        }

        /// <summary>
        /// The action runs only if the component was found; otherwise the optional failure handler
        /// runs, and nothing happens if that handler is null.
        /// </summary>
        protected override void DoActionAfterValidation(Action action, Action failedValidationHandler = null)
        {
            Validation();
            if (cacheComponent != null)
            {
                action.Invoke();
            }
            else
            {
                failedValidationHandler?.Invoke();
            }
        }

        private void Validation()
        {
            if (unityObject != null && cacheComponent == null)
            {
                cacheComponent = unityObject.GetComponent<СacheComponent>();
            }
            else if(unityObject == null)
            {
                cacheComponent = null;
            }
        }
    }
}
