/*
 * Branching element that fires True or False depending on the subclass's Compare. It either
 * compares one incoming value against the stored ValueForCompare, or compares two external values
 * that may arrive in either order, waiting until both are present. HideFlag controls which of
 * these inputs GetInputPoints exposes to the diagram.
 */
using System.Collections.Generic;
using DorvoRix;
using DorvoRix.Variables;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class IfConditionAbstract<T> : Element, IInputPointParse
    {
        public INPUT_POINT<T> CompareWithInternal = new INPUT_POINT<T>();

		public INPUT_POINT<T> FirstCompareValue = new INPUT_POINT<T>();
		public INPUT_POINT<T> SecondCompareValue = new INPUT_POINT<T>();

        public OUTPUT_POINT True = new OUTPUT_POINT();
        public OUTPUT_POINT False = new OUTPUT_POINT();

        public HideBranchingFlag HideFlag;
        [ViewInDiagram] public BranchingConditionType Condition;
        public T ValueForCompare;

		/// <summary>
		/// Latest external values, and whether each has arrived since the last comparison.
		/// </summary>
		private T _firstCompareValue;
		private T _secondCompareValue;
        private bool _firstCompareSet;
        private bool _secondCompareSet;

		public Dictionary<string, object> GetInputPoints()
		{
			var points = new Dictionary<string, object>();

			// HideExternal keeps only the internal comparison input and HideInternal keeps only
			// the two external ones. A flag value not listed here returns an empty dictionary.
			switch(HideFlag)
			{
				case HideBranchingFlag.None:
					points.Add("CompareWithInternal", CompareWithInternal);
					points.Add("FirstValue", FirstCompareValue);
					points.Add("SecondValue", SecondCompareValue);
					break;
				case HideBranchingFlag.HideExternal:
					points.Add("CompareWithInternal", CompareWithInternal);
					break;
				case HideBranchingFlag.HideInternal:
					points.Add("FirstValue", FirstCompareValue);
					points.Add("SecondValue", SecondCompareValue);
					break;
			}

			return points;
		}

		public override void Constructor()
        {
            CompareWithInternal.Handler = CompareWithInternalHandler;

			FirstCompareValue.Handler = FirstCompareValueHandler;
			SecondCompareValue.Handler = SecondCompareValueHandler;
        }

        private void CompareWithInternalHandler(T value)
        {
            if (Compare(value, ValueForCompare))
            {
                True.Execute();
            }
            else
            {
                False.Execute();
            }            
        }

		private void FirstCompareValueHandler(T firstValue)
		{
			_firstCompareValue = firstValue;
			_firstCompareSet = true;
            if (_secondCompareSet)
			{
				CompareExternal();
			}
		}

		private void SecondCompareValueHandler(T secondValue)
		{
			_secondCompareValue = secondValue;
			_secondCompareSet = true;
            if (_firstCompareSet)
			{
				CompareExternal();
			}
		}

        /// <summary>
        /// Both flags are cleared before the outputs fire, so the next comparison needs a fresh
        /// pair. For example, after First 3 and Second 5 are compared, a lone Second 7 waits for
        /// another First. Values fed back by downstream handlers also start a new pair.
        /// </summary>
        private void CompareExternal()
        {
            _firstCompareSet = false;
            _secondCompareSet = false;
            if (Compare(_firstCompareValue, _secondCompareValue))
            {
                True.Execute();
            }
            else
            {
                False.Execute();
            }
        }

        /// <param name="first"> First value </param>
		/// <param name="second"> Second value </param>
		protected abstract bool Compare(T first, T second);
    }
}
