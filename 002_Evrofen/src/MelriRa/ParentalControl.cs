/*
 * Declares the Pass window event, which carries the callback that receives the parental check
 * outcome; the second constructor also forwards the opened and closed callbacks to the WindowEvent
 * base.
 */
using System;
using Evrofen;
using UnityEngine;

namespace MelriRa
{
    public class ParentalControl
    {
        public class Pass : GameApp.MessageInterface.GUI.WindowEvent<Pass>
        {
            public Action<bool> ResultFeedback { get; private set; }

            public Pass(Action<bool> resultFeedback)
            {
                ResultFeedback = resultFeedback;
            }

            public Pass(Action<bool> resultFeedback, Action opened, Action closed) : base(opened, closed)
            {
                ResultFeedback = resultFeedback;
            }
        }
    }
}
