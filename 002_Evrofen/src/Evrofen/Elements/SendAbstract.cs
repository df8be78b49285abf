/*
 * Emits a fixed value: each time Input fires, the Value set in the inspector and shown in the
 * diagram goes out through Output.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class SendAbstract<T> : Element
    {
        [ViewInDiagram]
        public T Value;
        public INPUT_POINT Input = new INPUT_POINT();
        public OUTPUT_POINT<T> Output = new OUTPUT_POINT<T>();

        public override void Constructor()
        {
            Input.Handler = InputHandler;
        }

        private void InputHandler()
        {
            Output.Execute(Value);
        }
    }
}
