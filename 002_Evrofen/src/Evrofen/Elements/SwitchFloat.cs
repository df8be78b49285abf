/*
 * Float specialization of SwitchAbstract, declared for the diagram editor with no behaviour of its
 * own.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "SwitchFloat", Path = "Branching/Switch", Tooltip = "Switch branching for float value", Color = "#97DD7FFF")]
    public class SwitchFloat : SwitchAbstract<float>
    {
        
    }
}
