/*
 * Declares an element with two outputs, an instance id string and an object payload; the class
 * itself never executes them.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "InstanceDiagram", Path = "Diagram/Utils", Tooltip = "input for instantiation diagram", Color = "#00B5FFFF")]
    public class InstanceDiagram : Element
    {
        public OUTPUT_POINT<string> InstanceId = new OUTPUT_POINT<string>();
        public OUTPUT_POINT<object> Data = new OUTPUT_POINT<object>();
    }
}
