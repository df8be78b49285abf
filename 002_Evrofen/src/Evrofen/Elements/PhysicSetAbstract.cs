/*
 * Exposes every component of one type on the wrapped GameObject, fetched on first access after
 * validation. If validation does not run the fetch, the getter returns null and tries again on the
 * next access. Once filled, the array is reused.
 */
using DorvoRix;
using DorvoRix.Variables;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class PhysicSetAbstract<ComponentType, ParamType> : VSObjectSetAbstract<GameObject, ParamType> where ComponentType : Component
    {
        protected ComponentType[] components 
        {
            get
            {
                if (_components == null)
                {
                    DoActionAfterValidation(() => { 
                         _components = unityObject.GetComponents<ComponentType>();
                    });
                }
                return _components; 
            }
        }

        ComponentType[] _components;
    }
}
