/*
 * Sends a Unity Analytics custom event whose parameters arrive through input points generated at
 * construction. Constructor turns each CustomEventData record into a typed input point, named from
 * the Set{0} pattern and the record's Name. That point's handler stores the received value under
 * the Name in _customEventData. SendCustomEvent then sends CustomEventName with everything stored
 * so far. The generated points and SendCustomEvent are exposed through GetInputPoints, the only
 * place the generated points can be reached.
 */
using System;
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;
using UnityEngine.Analytics;

namespace Evrofen.Elements
{
    /// <summary>
    /// One parameter of the custom event: Name is the parameter key and feeds the input point's
    /// name, and DataType picks which typed input point is created.
    /// </summary>
    [Serializable]
    public class AnalyticsCustomEventData
    {
        public string Name;
        public AnalyticsEventDataTypeEnum DataType;
    }

    [ElementDefinition(Name = "UnityAnalyticsCustomEvent", Path = "Mobile", Tooltip = "Unity analytics send custom event", Color = "#00FF86FF")]
    public class UnityAnalyticsCustomEventElement : Element, IInputPointParse
    {
        [ViewInDiagram] public string CustomEventName;

        public INPUT_POINT SendCustomEvent = new INPUT_POINT();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public List<AnalyticsCustomEventData> CustomEventData = new List<AnalyticsCustomEventData>();

        private Dictionary<string, object> _inputPoints = new Dictionary<string, object>();
        private Dictionary<string, object> _customEventData = new Dictionary<string, object>();

        public override void Constructor()
        {
            // Clearing first lets Constructor run again without Add throwing on keys left from an
            // earlier run; _customEventData is not cleared, so stored values survive.
            _inputPoints.Clear();

            for (int i = 0; i < CustomEventData.Count; i++)
            {
                AnalyticsCustomEventData recordData = CustomEventData[i];
                var eventName = recordData.Name;
                string inputPointName = StringExt.Fmt("Set{0}", eventName);

                // A record whose point name already exists is skipped, so with two records named
                // Score only the first one's DataType takes effect.
                if (_inputPoints.ContainsKey(inputPointName)) continue;

                // A DataType outside the four handled cases creates no input point, so that record
                // never supplies a value.
                switch (recordData.DataType)
                {
                    case AnalyticsEventDataTypeEnum.Bool:
                        INPUT_POINT<bool> boolInput = new INPUT_POINT<bool>();
                        // The lambda captures eventName, which is declared inside the loop, so
                        // each handler writes under its own record's Name; a later value replaces
                        // an earlier one.
                        boolInput.Handler = (value) =>
                        {
                            if (!_customEventData.ContainsKey(eventName))
                            {
                                _customEventData.Add(eventName, value);
                            }
                            else
                            {
                                _customEventData[eventName] = value;
                            }
                        };
                        _inputPoints.Add(inputPointName, boolInput);
                        break;
                    case AnalyticsEventDataTypeEnum.Int:
                        INPUT_POINT<int> intInput = new INPUT_POINT<int>();
                        intInput.Handler = (value) =>
                        {
                            if (!_customEventData.ContainsKey(eventName))
                            {
                                _customEventData.Add(eventName, value);
                            }
                            else
                            {
                                _customEventData[eventName] = value;
                            }
                        };
                        _inputPoints.Add(inputPointName, intInput);
                        break;
                    case AnalyticsEventDataTypeEnum.Float:
                        INPUT_POINT<float> floatInput = new INPUT_POINT<float>();
                        floatInput.Handler = (value) =>
                        {
                            if (!_customEventData.ContainsKey(eventName))
                            {
                                _customEventData.Add(eventName, value);
                            }
                            else
                            {
                                _customEventData[eventName] = value;
                            }
                        };
                        _inputPoints.Add(inputPointName, floatInput);
                        break;
                    case AnalyticsEventDataTypeEnum.String:
                        INPUT_POINT<string> stringInput = new INPUT_POINT<string>();
                        stringInput.Handler = (value) =>
                        {
                            if (!_customEventData.ContainsKey(eventName))
                            {
                                _customEventData.Add(eventName, value);
                            }
                            else
                            {
                                _customEventData[eventName] = value;
                            }
                        };
                        _inputPoints.Add(inputPointName, stringInput);
                        break;
                }
            }

            _inputPoints.Add("SendCustomEvent", SendCustomEvent);
            SendCustomEvent.Handler = SendCustomEventHandler;
        }

        private void SendCustomEventHandler()
        {
            // Sends whatever is stored: before any Set input fires the dictionary is empty, and
            // values from earlier sends go out again unless overwritten.
            AnalyticsResult result = UnityEngine.Analytics.Analytics.CustomEvent(CustomEventName, _customEventData);
            // Complete fires only on AnalyticsResult.Ok; any other result is logged with the
            // element's name and the result, and nothing is executed.
            if (result == AnalyticsResult.Ok)
            {
                Complete.Execute();
            }
            else
            {
                Debug.LogFormat("[Evrofen VS]: error send analytics custom event. Element[{0}], Result[{1}]", name, result);
            }
        }

        public Dictionary<string, object> GetInputPoints()
        {
            // Returns the live dictionary rather than a copy, so it reflects the last Constructor
            // run.
            return _inputPoints;
        }
    }
}
