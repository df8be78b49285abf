/*
 * Vector4 specialization of IfEqualAbstract, declared for the diagram editor and adding no
 * behaviour of its own.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "IfVector4Equal", Path = "Branching/If", Tooltip = "Branching using «if equal» condition for Vector4 values", Color = "#97DD7FFF")]
    public class IfVector4Equal : IfEqualAbstract<Vector4>
    {
        
    } 
}
