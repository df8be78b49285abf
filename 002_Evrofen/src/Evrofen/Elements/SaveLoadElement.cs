/*
 * Stores and restores typed custom values in PlayerPrefs through points built at run time.
 * Constructor turns each DataDefinition entry into a typed "Save<Id>" input that writes
 * PlayerPrefs under that Id, then adds the fixed Load and Clear inputs; GetOutputPoints lazily
 * builds a matching "Return<Id>" output per entry. LoadHandler reads each Id back and fires its
 * Return output, while ClearHandler deletes every PlayerPrefs key, not only the listed ones. The
 * diagram reaches both maps through the IInputPointParse and IOutputPointParse methods.
 */
using DorvoRix;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(
  Name = "SaveLoad",
  Path = "GamePlay/SaveLoad",
  Tooltip = "Save and load the custom data with PlayerPrefs",
  Color = "#FFEB04FF")]
    public class SaveLoadElement : Element, IInputPointParse, IOutputPointParse
    {
        /// <summary>
        /// Must be filled before Constructor runs; entries sharing an Id share one save input and
        /// one return output, and the first such entry's DataType decides the point's type.
        /// </summary>
        public List<SaveLoadCustomDataDefinition> DataDefinition = new List<SaveLoadCustomDataDefinition>();
        public INPUT_POINT Load = new INPUT_POINT();
        public INPUT_POINT Clear = new INPUT_POINT();
        /// <summary>
        /// Keyed by point name and rebuilt from scratch by each Constructor call.
        /// </summary>
        private Dictionary<string, object> _inputPoints = new Dictionary<string, object>();
        private Dictionary<string, object> _outputPoints = new Dictionary<string, object>();

        public SaveLoadElement()
        {
        }

        public override void Constructor()
        {
            // Cleared first so a repeated Constructor call starts empty; otherwise the Add calls
            // for "Load" and "Clear" below would throw on duplicate keys.
            _inputPoints.Clear();
            for (int i = 0; i < DataDefinition.Count; i++)
            {
                SaveLoadCustomDataDefinition definition = DataDefinition[i];
                string inputPointName = $"Save{definition.Id}";
                if (!_inputPoints.ContainsKey(inputPointName))
                {
                    // A DataType outside these three cases adds no point for that entry.
                    switch (definition.DataType)
                    {
                        case CustomDataTypeEnum.Int:
                            // Each lambda captures its own entry's key; for example Id "coins" of
                            // type Int yields input "Savecoins", which calls
                            // PlayerPrefs.SetInt("coins", value).
                            string intId = definition.Id;
                            INPUT_POINT<int> intPoint = new INPUT_POINT<int>();
                            intPoint.Handler = (int value) => PlayerPrefs.SetInt(intId, value);
                            _inputPoints.Add(inputPointName, intPoint);
                            break;
                        case CustomDataTypeEnum.Float:
                            string floatId = definition.Id;
                            INPUT_POINT<float> floatPoint = new INPUT_POINT<float>();
                            floatPoint.Handler = (float value) => PlayerPrefs.SetFloat(floatId, value);
                            _inputPoints.Add(inputPointName, floatPoint);
                            break;
                        case CustomDataTypeEnum.String:
                            string stringId = definition.Id;
                            INPUT_POINT<string> stringPoint = new INPUT_POINT<string>();
                            stringPoint.Handler = (string value) => PlayerPrefs.SetString(stringId, value);
                            _inputPoints.Add(inputPointName, stringPoint);
                            break;
                    }
                }
            }

            _inputPoints.Add("Load", Load);
            _inputPoints.Add("Clear", Clear);
            Load.Handler = LoadHandler;
            Clear.Handler = ClearHandler;
        }

        /// <summary>
        /// Fires every "Return&lt;Id&gt;" output with the stored value, in DataDefinition order, from
        /// the map that GetOutputPoints builds.
        /// </summary>
        private void LoadHandler()
        {
            for (int i = 0; i < DataDefinition.Count; i++)
            {
                SaveLoadCustomDataDefinition definition = DataDefinition[i];
                string outputPointName = $"Return{definition.Id}";
                // GetOutputPoints builds the map on first use, so Load works even if no output was
                // requested earlier.
                object outputPoint = GetOutputPoints()[outputPointName];
                switch (definition.DataType)
                {
                    case CustomDataTypeEnum.Int:
                        // A missing key reads as the default given here: 0 for Int and Float, null
                        // for String.
                        var intValue = PlayerPrefs.GetInt(definition.Id, 0);
                        ((OUTPUT_POINT<int>)outputPoint).Execute(intValue);
                        break;
                    case CustomDataTypeEnum.Float:
                        var floatValue = PlayerPrefs.GetFloat(definition.Id, 0);
                        ((OUTPUT_POINT<float>)outputPoint).Execute(floatValue);
                        break;
                    case CustomDataTypeEnum.String:
                        var stringValue = PlayerPrefs.GetString(definition.Id, null);
                        ((OUTPUT_POINT<string>)outputPoint).Execute(stringValue);
                        break;
                }
            }
        }

        private void ClearHandler()
        {
            // Wipes every PlayerPrefs key of the application, including keys written by other
            // code.
            PlayerPrefs.DeleteAll();
        }


        public Dictionary<string, object> GetInputPoints()
        {
            return _inputPoints;
        }

        public Dictionary<string, object> GetOutputPoints()
        {
            // Built only while empty, so entries added to DataDefinition after the first build get
            // no output; with no entries the map stays empty and the loop reruns, to no effect, on
            // each call.
            if (_outputPoints.Count == 0)
            {
                for (int i = 0; i < DataDefinition.Count; i++)
                {
                    SaveLoadCustomDataDefinition definition = DataDefinition[i];
                    string outputPointName = $"Return{definition.Id}";
                    if (!_outputPoints.ContainsKey(outputPointName))
                    {
                        switch (definition.DataType)
                        {
                            case CustomDataTypeEnum.Int:
                                _outputPoints.Add(outputPointName, new OUTPUT_POINT<int>());
                                break;
                            case CustomDataTypeEnum.Float:
                                _outputPoints.Add(outputPointName, new OUTPUT_POINT<float>());
                                break;
                            case CustomDataTypeEnum.String:
                                _outputPoints.Add(outputPointName, new OUTPUT_POINT<string>());
                                break;
                        }
                    }
                }
            }

            return _outputPoints;
        }

    }

}
