/*
 * Base for elements that take one typed value through the Data input and pass it straight to a
 * subclass's DataHandler.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class PhysicsParameterAbstract<ParamType> : Element
    {
        public INPUT_POINT<ParamType> Data = new INPUT_POINT<ParamType>();

        public override void Constructor()
        {
            Data.Handler = DataHandler;
        }

        protected abstract void DataHandler(ParamType value);
    }
}
