/*
 * Switch over VSObject values: CompareEqual uses the Equals of the first Obj, or treats two null
 * Objs as equal, and GetValueString gives the name of an object as its text.
 */
using System;
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "SwitchVSObject", Path = "Branching/Switch", Tooltip = "Switch branching for VSObject value", Color = "#97DD7FFF")]
    public class SwitchVSObject : SwitchAbstract<VSObject>
    {
        protected override bool CompareEqual(VSObject first, VSObject second)
        {
            if (first.Obj != null)
            {
                return first.Obj.Equals(second.Obj);
            }

            return second.Obj == null;
        }
        
        protected override string GetValueString(VSObject value)
        {
            UnityEngine.Object obj = value.Obj;

            // A missing object is shown as "Empty".
            string name = obj == null ? "Empty" : obj.name;

            return name;
        }
    } 
}
