/*
 * Sets or reads single entries of the Hashtable in Variable.Value. Writing takes two steps: a key
 * arrives on Key and is remembered, then each value on SetValueToKey is stored under it and
 * CompleteSet fires. Reading is independent: a key on Get sends the stored value on ReturnValue.
 * HideFlag decides which of these points the element exposes through GetInputPoints and
 * GetOutputPoints.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using System;
    using System.Collections.Generic;

    [ElementDefinition(Name = "HashtableSetGet", Path = "Utils/Dynamic/Hashtable", Tooltip = "Set or get item value from Hashtable", Color = "#FFEB04FF")]
    public class HashtableSetGet : HashtableOperationAbstract, IInputPointParse, IOutputPointParse
    {
        public HideSetGetFlags HideFlag;
        /// <summary>
        /// Remembered key for writes; it stays until another key arrives, so several values can be
        /// written to it in turn.
        /// </summary>
        private object _key;

        public INPUT_POINT<object> Key = new INPUT_POINT<object>();
        public INPUT_POINT<object> SetValueToKey = new INPUT_POINT<object>();
        public INPUT_POINT<object> Get = new INPUT_POINT<object>();
        public OUTPUT_POINT CompleteSet = new OUTPUT_POINT();
        public OUTPUT_POINT<object> ReturnValue = new OUTPUT_POINT<object>();

        public override void Constructor()
        {
            this.Key.Handler = KeyHandler;
            this.SetValueToKey.Handler = SetValueToIndexHandler;
            this.Get.Handler = GetHandler;
        }

        void KeyHandler(object key)
        {
            this._key = key;
        }

        void SetValueToIndexHandler(object value)
        {
            // Writes wait until a key has been given, since Hashtable rejects a null key; the
            // indexer adds a new entry or replaces an existing one.
            if (this._key != null)
            {
                this.Variable.Value[this._key] = value;

                CompleteSet.Execute();
            }
        }

        void GetHandler(object key)
        {
            // A key that isn't present sends nothing, so downstream elements get no signal for a
            // miss.
            if (this.Variable.Value.Contains(key))
            {
                this.ReturnValue.Execute(this.Variable.Value[key]);
            }
        }

        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> inputPoints = new Dictionary<string, object>();

            // HideSet keeps only the Get path, HideGet keeps only Key and SetValueToKey, and None
            // keeps all three; GetOutputPoints mirrors this for ReturnValue and CompleteSet.
            switch (HideFlag)
            {
                case HideSetGetFlags.HideSet:
                    inputPoints.Add("Get", Get);

                    break;
                case HideSetGetFlags.HideGet:
                    inputPoints.Add("Key", Key);

                    inputPoints.Add("SetValueToKey", SetValueToKey);

                    break;
                case HideSetGetFlags.None:
                    inputPoints.Add("Key", Key);

                    inputPoints.Add("SetValueToKey", SetValueToKey);

                    inputPoints.Add("Get", Get);

                    break;
            }

            return inputPoints;
        }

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
    }
}
