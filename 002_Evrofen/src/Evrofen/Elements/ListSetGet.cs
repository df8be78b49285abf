/*
 * Writes or reads single list items by index in the list held in Variable.Value. Writing takes two
 * steps: Index stores a position, then each value on SetValueToIndex replaces the item there and
 * fires CompleteSet. Get takes its own index and sends the item on ReturnValue, or logs a warning
 * past the end. HideFlag chooses which points GetInputPoints and GetOutputPoints expose.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [ElementDefinition(Name = "ListSetGet", Path = "Utils/Dynamic/List", Tooltip = "Set or get List<object> item by index", Color = "#FFEB04FF")]
    public class ListSetGet : ListOperationAbstract, IInputPointParse, IOutputPointParse
    {
        public HideSetGetFlags HideFlag;

        /// <summary>
        /// Starts at -1 so writes are ignored until an index has been received; the value then
        /// persists across writes.
        /// </summary>
        private int _index = -1;

        public INPUT_POINT<int> Index = new INPUT_POINT<int>();
        public INPUT_POINT<object> SetValueToIndex = new INPUT_POINT<object>();
        public INPUT_POINT<int> Get = new INPUT_POINT<int>();
        public OUTPUT_POINT CompleteSet = new OUTPUT_POINT();
        public OUTPUT_POINT<object> ReturnValue = new OUTPUT_POINT<object>();

        public override void Constructor()
        {
            this.Index.Handler = IndexHandler;
            this.SetValueToIndex.Handler = SetValueToIndexHandler;
            this.Get.Handler = GetHandler;
        }

        void IndexHandler(int index)
        {
            this._index = index;
        }

        void SetValueToIndexHandler(object value)
        {
            if (this._index >= 0)
            {
                // The indexer replaces an existing item rather than inserting, so the list length
                // stays the same.
                this.Variable.Value[this._index] = value;

                CompleteSet.Execute();
            }
        }

        void GetHandler(int index)
        {
            // Only the upper bound is checked: with 3 items, Get 2 sends the last item and Get 3
            // logs the warning instead of sending.
            if (index < this.Variable.Value.Count)
            {
                this.ReturnValue.Execute(this.Variable.Value[index]);
            }
            else
            {
                #region debug
                Debug.LogWarningFormat("[Evrofen VS]: index out of range. [Element: {0}]", this.name);
                #endregion
            }
        }

        #region IInputPointParse
        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> inputPoints = new Dictionary<string, object>();

            // HideSet leaves only Get, HideGet leaves Index and SetValueToIndex, and None exposes
            // all three; the outputs follow the same split between ReturnValue and CompleteSet.
            switch (HideFlag)
            {
                case HideSetGetFlags.HideSet:
                    inputPoints.Add("Get", Get);

                    break;
                case HideSetGetFlags.HideGet:
                    inputPoints.Add("Index", Index);

                    inputPoints.Add("SetValueToIndex", SetValueToIndex);

                    break;
                case HideSetGetFlags.None:
                    inputPoints.Add("Index", Index);

                    inputPoints.Add("SetValueToIndex", SetValueToIndex);

                    inputPoints.Add("Get", Get);

                    break;
            }

            return inputPoints;
        }
        #endregion

        #region IOutputPointParse
        public Dictionary<string, object> GetOutputPoints()
        {
            Dictionary<string, object> outputPoints = new Dictionary<string, object>();

            switch (HideFlag)
            {
                case HideSetGetFlags.HideSet:
                    outputPoints.Add("ReturnValue", ReturnValue);
                    break;
                case HideSetGetFlags.HideGet:

                    outputPoints.Add("CompleteSet", CompleteSet);
                    break;
                case HideSetGetFlags.None:
                    outputPoints.Add("ReturnValue", ReturnValue);

                    outputPoints.Add("CompleteSet", CompleteSet);

                    break;
            }

            return outputPoints;
        }
        #endregion
    }
}
