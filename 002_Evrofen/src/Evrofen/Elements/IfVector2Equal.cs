/*
 * Vector2 specialization of IfEqualAbstract, declared for the diagram editor and adding no
 * behaviour of its own.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "IfVector2Equal", Path = "Branching/If", Tooltip = "Branching using «if equal» condition for Vector2 values", Color = "#97DD7FFF")]
    public class IfVector2Equal : IfEqualAbstract<Vector2>
    {
        
    } 
}
