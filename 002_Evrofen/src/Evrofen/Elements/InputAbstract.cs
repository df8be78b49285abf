/*
 * Gives input elements an on/off switch: SetState stores its value in currentState, which starts
 * true, for subclasses to read.
 */
using DorvoRix;
using DorvoRix.Extensions;
using DorvoRix.Variables;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class InputAbstract : Element
    {
        public INPUT_POINT<bool> SetState = new INPUT_POINT<bool>();
        protected bool currentState = true;

        public override void Constructor()
        {
            SetState.Handler = (value) => { currentState = value; };
        }
    }
}
