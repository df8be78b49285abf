/*
 * Int specialization of SwitchAbstract, declared for the diagram editor with no behaviour of its
 * own.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "SwitchInt", Path = "Branching/Switch", Tooltip = "Switch branching for int value", Color = "#97DD7FFF")]
    public class SwitchInt : SwitchAbstract<int>
    {
        
    }
}
