/*
 * Vector4 specialization of SwitchAbstract, declared for the diagram editor with no behaviour of
 * its own.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "SwitchVector4", Path = "Branching/Switch", Tooltip = "Switch branching for Vector4 value", Color = "#97DD7FFF")]
    public class SwitchVector4 : SwitchAbstract<Vector4>
    {
        
    } 
}
