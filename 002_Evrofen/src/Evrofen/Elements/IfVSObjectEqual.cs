/*
 * Makes equality for VSObject values compare the wrapped Obj references instead; both arguments
 * must be non-null, since each is dereferenced.
 */
using System;
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "IfVSObjectEqual", Path = "Branching/If", Tooltip = "Branching using «if equal» condition for VSObject values", Color = "#97DD7FFF")]
    public class IfVSObjectEqual : IfEqualAbstract<VSObject>
    {
        protected override bool CompareEqual(VSObject first, VSObject second)
        {   
            if (first.Obj != null)
            {
                return first.Obj.Equals(second.Obj);
            }

            // Reached only when first.Obj is null, so the result is what second.Obj.Equals returns
            // for null.
            if (second.Obj != null)
            {
                return second.Obj.Equals(first.Obj);
            }
            
            // Two null Objs count as equal.
            return true;
        }
    } 
}
