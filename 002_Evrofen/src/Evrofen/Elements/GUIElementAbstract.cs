/*
 * Base for elements wrapping a UI Selectable. The Interactable input sets its interactable flag,
 * but only through the base class's DoActionAfterValidation. The Update input calls the subclass's
 * UpdateHandler.
 */
using DorvoRix;
using DorvoRix.Extensions;
using DorvoRix.Variables;
using UnityEngine;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    public abstract class GUIElementAbstract<T> : VSObjectAbstract<T> where T : Selectable
    {
        public INPUT_POINT<bool> Interactable = new INPUT_POINT<bool>();
        public INPUT_POINT Update = new INPUT_POINT();

        public override void Constructor()
        {
            base.Constructor();
            Interactable.Handler = InteractibleHandler;
            Update.Handler = UpdateHandler;
        }

        private void InteractibleHandler(bool value)
        {
            DoActionAfterValidation(()=> { 
                unityObject.interactable = value;
            });
        }

        protected abstract void UpdateHandler();
    }
}
