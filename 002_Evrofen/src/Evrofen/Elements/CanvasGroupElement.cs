/*
 * Exposes a Unity CanvasGroup to the diagram: three setter inputs write alpha, blocksRaycasts or
 * interactable, and GetAlpha reads alpha out through Alpha. Every handler does its work inside
 * DoActionAfterValidation and fires Complete inside that same action, so Complete follows only
 * when the action actually runs. Constructor binds the handlers, so it has to run before any input
 * is fired.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(
      Name = "CanvasGroup",
      Path = "GUI",
      Tooltip = "Unity GUI canvas group",
      Color = "#A7DB2FFF")]
    public class CanvasGroupElement : VSObjectAbstract<CanvasGroup>
    {
        public INPUT_POINT<float> SetAlpha = new INPUT_POINT<float>();
        public INPUT_POINT GetAlpha = new INPUT_POINT();
        public INPUT_POINT<bool> BlockRaycasts = new INPUT_POINT<bool>();
        public INPUT_POINT<bool> Interactable = new INPUT_POINT<bool>();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();
        public OUTPUT_POINT<float> Alpha = new OUTPUT_POINT<float>();

        public CanvasGroupElement() { }

        public override void Constructor()
        {
            SetAlpha.Handler = SetAlphaHandler;
            BlockRaycasts.Handler = BlockRaycastsHandler;
            GetAlpha.Handler = GetAlphaHandler;
            Interactable.Handler = InteractibleHandler;
        }

        private void SetAlphaHandler(float value)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.alpha = value;
                Complete.Execute();
            });
        }

        private void BlockRaycastsHandler(bool value)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.blocksRaycasts = value;
                Complete.Execute();
            });
        }

        private void InteractibleHandler(bool value)
        {
            DoActionAfterValidation(() =>
            {
                unityObject.interactable = value;
                Complete.Execute();
            });
        }

        private void GetAlphaHandler()
        {
            DoActionAfterValidation(() =>
            {
                // Alpha fires before Complete, so a chain hanging off Complete runs after the
                // value has already been delivered.
                Alpha.Execute(unityObject.alpha);
                Complete.Execute();
            });
        }
    }
}
