/*
 * Defines a debug diagram element with a single Break input, which Constructor binds to
 * BreakHandler when the element is built.
 */
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "BreakPoint", Path = "Debug", Tooltip = "Set break point for the current diagram", Color = "#FF0000FF")]
    public class DiagramBreakPoint : Element
    {
        public INPUT_POINT Break = new INPUT_POINT();

        public override void Constructor()
        {
            Break.Handler = BreakHandler;
        }

        private void BreakHandler()
        {
        }
    }
}
