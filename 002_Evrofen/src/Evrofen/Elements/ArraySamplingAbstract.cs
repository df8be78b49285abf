/*
 * Steps through a T[] variable one item per DoStep signal, in the order chosen by Sampling, and
 * sends each item to ItemValue. Sequence and Shuffle share a cursor with Reset: at the end, Loop
 * rewinds it, otherwise Complete fires once and stays silent until Reset clears the latch. Random
 * keeps no state between steps. The points offered to the diagram depend on Loop and Sampling, so
 * Reset and Complete only appear where the sampling can actually finish.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Base of the array sampling elements: the T[] counterpart of ListSampling.
    /// </summary>
    public abstract class ArraySamplingAbstract<T> : Element, IInputPointParse, IOutputPointParse
    {
        public VARIABLE_LINK<T[]> Variable = new VARIABLE_LINK<T[]>();

        [ViewInDiagram]
        public SamplingType Sampling;

        public bool Loop;
        /// <summary>
        /// Set after Complete fires, so more DoStep signals at the end send nothing; only Reset
        /// clears it.
        /// </summary>
        private bool _completed;

        /// <summary>
        /// Next position to read; in Shuffle mode it indexes _shuffleIndices, not the array itself.
        /// </summary>
        private int _currentIndex;
        
        /// <summary>
        /// Order used by Shuffle; null means a new order is drawn on the next step.
        /// </summary>
        private int[] _shuffleIndices;

        public INPUT_POINT DoStep = new INPUT_POINT();
        public INPUT_POINT Reset = new INPUT_POINT();
        public OUTPUT_POINT<T> ItemValue = new OUTPUT_POINT<T>();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            this.DoStep.Handler = DoStepHandler;
            this.Reset.Handler = ResetHandler;
        }

        void DoStepHandler()
        {
            switch (this.Sampling)
            {
                case SamplingType.Sequence:
                    {
                        // The bound check guards against a shorter array set after the index moved.
                        if (this._currentIndex < this.Variable.Value.Length)
                        {
                            T item = this.Variable.Value[this._currentIndex];

                            this._currentIndex++;

                            this.ItemValue.Execute(item);
                        }

                        // Checked after sending, so the end is found on the step that takes the
                        // last item: with 3 items, the third DoStep sends index 2, moves the
                        // cursor to 3, then loops or completes.
                        if (this._currentIndex == this.Variable.Value.Length)
                        {
                            if (this.Loop)
                            {
                                this._currentIndex = 0;
                            }
                            else
                            {
                                if (!_completed)
                                {
                                    _completed = true;
                                    this.Complete.Execute();
                                }
                            }
                        }
                    }
                    break;
                case SamplingType.Random:
                    {
                        // The max is exclusive, so the range is 0..Length-1; an empty array throws
                        // on access.
                        int randomIndex = UnityEngine.Random.Range(0, this.Variable.Value.Length);

                        T item = this.Variable.Value[randomIndex];

                        this.ItemValue.Execute(item);
                    }
                    break;
                case SamplingType.Shuffle:
                    {
                        if (this._shuffleIndices == null)
                        {
                            // Sized to the array's length when drawn and kept until Loop or Reset
                            // clears it.
                            this._shuffleIndices = Randomizer.RandomIndices(this.Variable.Value.Length);
                        }

                        if (this._currentIndex < this._shuffleIndices.Length)
                        {
                            T item = this.Variable.Value[this._shuffleIndices[this._currentIndex]];

                            this._currentIndex++;

                            this.ItemValue.Execute(item);
                        }

                        if (this._currentIndex == this._shuffleIndices.Length)
                        {
                            if (this.Loop)
                            {
                                // Clearing the order makes the next step draw a new one, so each
                                // pass through the array can use a different order.
                                this._shuffleIndices = null;

                                this._currentIndex = 0;
                            }
                            else
                            {
                                if (!_completed)
                                {
                                    _completed = true;

                                    this.Complete.Execute();
                                }
                            }
                        }
                    }

                    break;
            }
        }

        void ResetHandler()
        {
            this._currentIndex = 0;
            this._shuffleIndices = null;
            // Clearing the latch lets Complete fire again when the end is next reached.
            this._completed = false;
        }

        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> inputPoints = new Dictionary<string, object>();

            inputPoints.Add("DoStep", DoStep);

            // Reset and Complete are offered only for a non-looping Sequence or Shuffle, the cases
            // that reach an end and stop.
            if (!this.Loop && this.Sampling != SamplingType.Random)
            {
                inputPoints.Add("Reset", Reset);
            }

            return inputPoints;
        }

        public Dictionary<string, object> GetOutputPoints()
        {
            Dictionary<string, object> outputPoints = new Dictionary<string, object>();

            outputPoints.Add("ItemValue", this.ItemValue);

            // Same rule as GetInputPoints, so Reset and Complete always appear or vanish together.
            if (!this.Loop && this.Sampling != SamplingType.Random)
            {
                outputPoints.Add("Complete", this.Complete);
            }

            return outputPoints;
        }
    }
}
