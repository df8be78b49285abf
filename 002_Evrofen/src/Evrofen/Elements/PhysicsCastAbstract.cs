/*
 * Shared settings and outputs for physics cast elements: a layer filter, a maximum distance, a
 * single-or-all flag, a hit flag and hit data of a type chosen by the subclass.
 */
using DorvoRix;
using DorvoRix.Variables;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class PhysicsCastAbstract<ReturnDataType> : Element
    {
        public LayerMask Layers;
        public float MaxDistance;
        public bool CastAll;
        
        /// <summary>
		/// true если было попадание, false если нет
		/// </summary>
		public OUTPUT_POINT<bool> Result = new OUTPUT_POINT<bool>();
        public OUTPUT_POINT<ReturnDataType> RaycastHit = new OUTPUT_POINT<ReturnDataType>();
    }
}
