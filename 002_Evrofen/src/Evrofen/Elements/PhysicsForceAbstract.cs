/*
 * Holds a force value and a position value for a rigidbody-based element and routes diagram inputs
 * into them. The Add* inputs each call an abstract Do* method that a subclass implements to apply
 * the force. Constructor must run before any input is used, because it wires every handler and
 * copies the defaults into the working fields. GetInputPoints always exposes SetForce, and adds
 * only the points that match the selected PhysicForce.
 */
using System;
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class PhysicsForceAbstract<RigidbodyType, DataType> : VSObjectAbstract<RigidbodyType>, IInputPointParse
        where RigidbodyType : UnityEngine.Object
    {
        /// <summary>
        /// PhysicForce only decides which add-force points GetInputPoints exposes; Constructor
        /// wires all three Add* handlers whatever its value.
        /// </summary>
        public PhysicForceType PhysicForce;

        public DataType DefualtForce;
        public DataType DefaultPosition;
        protected DataType force;
        protected DataType position;

        public INPUT_POINT<DataType> SetForce = new INPUT_POINT<DataType>();
        public INPUT_POINT<DataType> SetPosition = new INPUT_POINT<DataType>();
        public INPUT_POINT AddForce = new INPUT_POINT();
        public INPUT_POINT AddRelativeForce = new INPUT_POINT();
        public INPUT_POINT AddForceAtPos = new INPUT_POINT();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        protected abstract void DoAddForce();
        protected abstract void DoAddForceAtPos();
        protected abstract void DoAddRelativeForce();

        public override void Constructor()
        {
            SetPosition.Handler = SetPositionHandler;
            SetForce.Handler = SetForceHandler;
            AddForce.Handler = AddForceHandler;
            AddRelativeForce.Handler = AddRelativeForceHandler;
            AddForceAtPos.Handler = AddForceAtPosHandler;

            // Working values start from the inspector defaults and are never reset to them later;
            // SetForce and SetPosition overwrite them from then on.
            force = DefualtForce;
            position = DefaultPosition;
        }

        private void SetPositionHandler(DataType value)
        {
            position = value;
        }

        private void SetForceHandler(DataType value)
        {
            force = value;
        }

        private void AddForceHandler()
        {
            RigidbodyForce(DoAddForce);
        }

        private void AddRelativeForceHandler()
        {
            RigidbodyForce(DoAddRelativeForce);
        }

        private void AddForceAtPosHandler()
        {
            RigidbodyForce(DoAddForceAtPos);
        }

        /// <summary>
        /// Every Add* handler goes through here, so the subclass's Do* method runs at once and
        /// reads whatever force and position were last set.
        /// </summary>
        private void RigidbodyForce(Action forceAction)
        {
            forceAction();
        }

        /// <summary>
        /// Example: with ForceAtPos the result holds SetForce, SetPosition and AddForceAtPos, and
        /// with Force it holds SetForce and AddForce. A PhysicForce that matches no case yields
        /// SetForce alone. SetPosition is listed only for ForceAtPos.
        /// </summary>
        public Dictionary<string, object> GetInputPoints()
        {
            var points = new Dictionary<string, object>();
            points.Add("SetForce", SetForce);

            switch (PhysicForce)
            {
                case PhysicForceType.Force:
                    points.Add("AddForce", AddForce);
                    break;
                case PhysicForceType.ForceAtPos:
                    points.Add("SetPosition", SetPosition);
                    points.Add("AddForceAtPos", AddForceAtPos);
                    break;
                case PhysicForceType.RelativeForce:
                    points.Add("AddRelativeForce", AddRelativeForce);
                    break;
            }

            return points;
        }
    }
}
