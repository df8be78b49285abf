/*
 * Color specialization of IfEqualAbstract, declared for the diagram editor and adding no behaviour
 * of its own.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "IfColorEqaul", Path = "Branching/If", Tooltip = "Branching using «if equal» condition for Color values", Color = "#97DD7FFF")]
    public class IfColorEqual : IfEqualAbstract<Color>
    {
        
    }
}
