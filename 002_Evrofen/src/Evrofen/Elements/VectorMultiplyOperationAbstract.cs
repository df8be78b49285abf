/*
 * Pairs two vector inputs of one size and passes the pair to a subclass operation. Each input,
 * whatever its size, is widened to Vector4 and stored in one of two slots with a flag. When both
 * flags are set, TryOperation clears them and calls the operation that matches Vector, and the
 * boxed result goes to HandlerResult. Vector also picks which pair of inputs GetInputPoints
 * exposes.
 */
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Base of the operations on two vectors of the size chosen in Vector. Only the First and Second
    /// inputs of that size are exposed; once both have arrived, the boxed result of the matching
    /// VectorNOperation goes to HandlerResult and a new round starts.
    /// </summary>
    public abstract class VectorMultiplyOperationAbstract : Element, IInputPointParse
    {
        public VectorType Vector;

        public INPUT_POINT<Vector2> FirstVector2 = new INPUT_POINT<Vector2>();
        public INPUT_POINT<Vector2> SecondVector2 = new INPUT_POINT<Vector2>();
        public INPUT_POINT<Vector3> FirstVector3 = new INPUT_POINT<Vector3>();
        public INPUT_POINT<Vector3> SecondVector3 = new INPUT_POINT<Vector3>();
        public INPUT_POINT<Vector4> FirstVector4 = new INPUT_POINT<Vector4>();
        public INPUT_POINT<Vector4> SecondVector4 = new INPUT_POINT<Vector4>();

        private Vector4 _first;
        private Vector4 _second;
        private bool _hasFirst;
        private bool _hasSecond;

        public override void Constructor()
        {
            // The lambdas widen Vector2 and Vector3 values to Vector4 through Unity's implicit
            // conversion, which fills the missing components with zero. The Vector4 inputs take
            // the handlers directly.
            FirstVector2.Handler = (value) => FirstHandler(value);
            SecondVector2.Handler = (value) => SecondHandler(value);
            FirstVector3.Handler = (value) => FirstHandler(value);
            SecondVector3.Handler = (value) => SecondHandler(value);
            FirstVector4.Handler = FirstHandler;
            SecondVector4.Handler = SecondHandler;
        }

        private void FirstHandler(Vector4 value)
        {
            // A new value on a slot before its partner arrives replaces the old one: First a,
            // First b, then Second c runs the operation on b and c.
            _first = value;
            _hasFirst = true;
            TryOperation();
        }

        private void SecondHandler(Vector4 value)
        {
            _second = value;
            _hasSecond = true;
            TryOperation();
        }

        private void TryOperation()
        {
            if (!_hasFirst || !_hasSecond)
            {
                return;
            }

            // Both flags are cleared before HandlerResult, so each result uses up its pair and the
            // next one needs a fresh value on both inputs. If Vector holds none of the three
            // sizes, the pair is still used up and nothing is emitted.
            _hasFirst = false;
            _hasSecond = false;

            switch (Vector)
            {
                // Passing the stored Vector4 to a narrower parameter drops the extra components,
                // so (1, 2, 0, 0) reaches Vector2Operation as (1, 2).
                case VectorType._Vector2: HandlerResult(Vector2Operation(_first, _second)); break;
                case VectorType._Vector3: HandlerResult(Vector3Operation(_first, _second)); break;
                case VectorType._Vector4: HandlerResult(Vector4Operation(_first, _second)); break;
            }
        }

        protected abstract void HandlerResult(object result);

        protected abstract object Vector2Operation(Vector2 first, Vector2 second);

        protected abstract object Vector3Operation(Vector3 first, Vector3 second);

        protected abstract object Vector4Operation(Vector4 first, Vector4 second);

        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> points = new Dictionary<string, object>();

            switch (Vector)
            {
                case VectorType._Vector2: points.Add("First", FirstVector2); points.Add("Second", SecondVector2); break;
                case VectorType._Vector3: points.Add("First", FirstVector3); points.Add("Second", SecondVector3); break;
                case VectorType._Vector4: points.Add("First", FirstVector4); points.Add("Second", SecondVector4); break;
            }

            return points;
        }
    }
}
