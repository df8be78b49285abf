/*
 * Vector3 specialization of SwitchAbstract, declared for the diagram editor with no behaviour of
 * its own.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "SwitchVector3", Path = "Branching/Switch", Tooltip = "Switch branching for Vector3 value", Color = "#97DD7FFF")]
    public class SwitchVector3 : SwitchAbstract<Vector3>
    {
        
    } 
}
