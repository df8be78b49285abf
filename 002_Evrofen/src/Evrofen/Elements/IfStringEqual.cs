/*
 * String specialization of IfEqualAbstract, declared for the diagram editor and adding no
 * behaviour of its own.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "IfStringEqual", Path = "Branching/If", Tooltip = "Branching using «if equal» condition for string values", Color = "#97DD7FFF")]
    public class IfStringEqual : IfEqualAbstract<string>
    {
        
    }
}
