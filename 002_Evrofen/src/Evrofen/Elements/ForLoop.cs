/*
 * Runs an inclusive counting loop on Do, emitting each counter value on ReturnValue and then
 * firing Complete. From, To and Step are serialized fields. The Set inputs overwrite them, and the
 * new values persist for later runs. OnlyInternalParam hides those Set inputs from GetInputPoints.
 */
using System.Collections.Generic;
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "For", Path = "Loops", Tooltip = "Classical «for» loop", Color = "#97DD7FFF")]
    public class ForLoop : Element, IInputPointParse
    {
        [ViewInDiagram]
        public int From = 0;
        [ViewInDiagram]
        public int To = 0;
        [ViewInDiagram]
        public int Step = 1;

        [Tooltip("Hide set input points")]
        public bool OnlyInternalParam;

        public INPUT_POINT Do = new INPUT_POINT();
        public INPUT_POINT<int> SetFrom = new INPUT_POINT<int>();
        public INPUT_POINT<int> SetTo = new INPUT_POINT<int>();
        public INPUT_POINT<int> SetStep = new INPUT_POINT<int>();
        public OUTPUT_POINT<int> ReturnValue = new OUTPUT_POINT<int>();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            Do.Handler = DoHandler;
            SetFrom.Handler = SetFromHandler;
            SetTo.Handler = SetToHandler;
            SetStep.Handler = SetStepHandler;
        }

        void DoHandler()
        {
            // To is inclusive and the counter only moves by Step: From 0, To 10, Step 3 emits 0,
            // 3, 6, 9; From 5, To 2 emits nothing but still fires Complete.
            for (int i = From; i <= To; i += Step)
            {
                ReturnValue.Execute(i);
            }
            Complete.Execute();
        }

        void SetFromHandler(int value)
        {
            From = value;
        }

        void SetToHandler(int value)
        {
            To = value;
        }

        void SetStepHandler(int value)
        {
            Step = value;
        }

        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            // Do is always exposed; the three Set inputs only when OnlyInternalParam is false.
            dictionary.Add("Do", Do);
            if (OnlyInternalParam == false)
            {
                dictionary.Add("SetFrom", SetFrom);
                dictionary.Add("SetTo", SetTo);
                dictionary.Add("SetStep", SetStep);
            }
            return dictionary;
        }
    }
}
