/*
 * Gathers bool values from a configurable number of inputs. Once every input has reported, it
 * tests them against the chosen condition and fires ConditionDone or ConditionFail. The inputs are
 * built at run time in Constructor rather than declared as fields, and are exposed through
 * GetInputPoints. Reported values are collected per round and cleared after each evaluation.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using System.Collections.Generic;

    [ElementDefinition(Name = "PassThrough", Path = "Utils/Link", Tooltip = "Call output event by defined set of input bool values and given condition", Color = "#FF9900FF")]
    public class PassThrough : Element, IInputPointParse
    {
        public int NumberOfInputPoints;

        [ViewInDiagram]
        public PassThroughConditionType Сondition;

        public OUTPUT_POINT ConditionDone = new OUTPUT_POINT();
        public OUTPUT_POINT ConditionFail = new OUTPUT_POINT();

        private Dictionary<string, object> _inputPoints = new Dictionary<string, object>();
        /// <summary>
        /// Latest value per input index for the current round; an input that reports twice before
        /// the round ends just overwrites its entry.
        /// </summary>
        private Dictionary<int, bool> _currentInputStates = new Dictionary<int, bool>();

        public override void Constructor()
        {
            this._inputPoints.Clear();

            for (int i = 0; i < this.NumberOfInputPoints; i++)
            {
                INPUT_POINT<bool> input = new INPUT_POINT<bool>();

                // Copying the loop counter gives each lambda its own index; capturing i directly
                // would make every handler see the counter's final value.
                int inputPointIndex = i;

                input.Handler = (value) => 
                {
                    InputHandler(value, inputPointIndex);
                };

                // Points are named from "Value {0}" with i + 1, so input index 0 appears as "Value
                // 1".
                this._inputPoints.Add(StringExt.Fmt("Value {0}", i + 1), input);
            }
        }

        void InputHandler(bool value, int input)
        {
            if (this._currentInputStates.ContainsKey(input))
            {
                this._currentInputStates[input] = value;
            }
            else
            {
                this._currentInputStates.Add(input, value);
            }
            
            // Evaluation waits until every input has a value. With three inputs, true on 1, false
            // on 1, then true on 2 and 3 leaves {false, true, true}: AllTrue fails and OneTrue
            // succeeds.
            if(this._currentInputStates.Count == this.NumberOfInputPoints)
            {
                bool successful = false;

                List<bool> values = new List<bool>(this._currentInputStates.Values);

                switch (this.Сondition)
                {
                    case PassThroughConditionType.AllTrue:
                        if (!values.Contains(false))
                        {
                            successful = true;
                        }
                        break;
                    case PassThroughConditionType.AllFalse:
                        if (!values.Contains(true))
                        {
                            successful = true;
                        }
                        break;
                    case PassThroughConditionType.OneTrue:
                        if (values.Contains(true))
                        {
                            successful = true;
                        }
                        break;
                    case PassThroughConditionType.OneFalse:
                        if (values.Contains(false))
                        {
                            successful = true;
                        }
                        break;
                }

                // A condition value outside the four cases leaves successful false, so
                // ConditionFail fires.
                if (successful)
                {
                    this.ConditionDone.Execute();
                }
                else
                {
                    this.ConditionFail.Execute();
                }

                // Clearing starts a new round, so every input must report again before the next
                // evaluation.
                this._currentInputStates.Clear();
            }
        }

        public Dictionary<string, object> GetInputPoints()
        {
            return this._inputPoints;
        }
    }
}
