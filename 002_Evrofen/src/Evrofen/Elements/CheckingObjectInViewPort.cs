/*
 * Each frame while active, projects the bound object's world position into main-camera viewport
 * coordinates and fires In when it lies inside the unit square, or Out when it does not. With Once
 * set, the two sent flags make each output fire only on a change of side: In fires on entry and
 * Out on exit. Without Once, the matching output fires every frame. Stop halts checking and clears
 * both flags, and Resume restarts it.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Визуальный элемент, проверяющий позицию объекта во view port
    /// </summary>
    [ElementDefinition(Name = "CheckingObjectInViewPort", Path = "GamePlay/Logics", Tooltip = "Checking the location of the object in the viewport", Color = "#FFEB04FF")]
    public class CheckingObjectInViewPort : VSObjectAbstract<GameObject>
    {
        [ViewInDiagram]
        public bool StartImmediately = true;

        [ViewInDiagram]
        public bool Once = true;

        public INPUT_POINT Stop = new INPUT_POINT();
        public INPUT_POINT Resume = new INPUT_POINT();

        public OUTPUT_POINT In = new OUTPUT_POINT();
        public OUTPUT_POINT Out = new OUTPUT_POINT();

        /// <summary>
        /// Decides whether Update runs the check at all. It starts from StartImmediately in
        /// Constructor and is then switched by Stop and Resume.
        /// </summary>
        private bool _inWork;
        /// <summary>
        /// With Once, records that In was already sent for the current stay inside. Sending Out or
        /// calling Stop clears it, so the next entry fires In again.
        /// </summary>
        private bool _inSended;
        private bool _outSended;

        public override void Constructor()
        {
            _inWork = StartImmediately;
            Stop.Handler = () => StopHandler();
            Resume.Handler = () => ResumeHandler();
        }

        private void StopHandler()
        {
            _inWork = false;
            // Clearing both flags means that after Resume the object's current side fires once
            // more, even if it never changed.
            _inSended = false;
            _outSended = false;
        }

        private void ResumeHandler()
        {
            _inWork = true;
        }

        private void Update()
        {
            if (!_inWork)
            {
                return;
            }

            DoActionAfterValidation(() =>
            {
                Vector3 pos = Camera.main.WorldToViewportPoint(unityObject.transform.position);
                // Viewport coordinates run from 0 to 1 across the camera view, so (0.5, 0.5) is
                // the centre and x = 1.2 is past the right edge. Depth (z) is not tested.
                if (pos.x >= 0 && pos.x <= 1 && pos.y >= 0 && pos.y <= 1)
                {
                    if (Once)
                    {
                        if(!_inSended)
                        {
                            _inSended = true;
                            _outSended = false;
                            In.Execute();
                        }
                    }
                    else
                    {
                        In.Execute();
                    }
                }
                else
                {
                    if (Once)
                    {
                        if (!_outSended)
                        {
                            _outSended = true;
                            _inSended = false;
                            Out.Execute();
                        }
                    }
                    else
                    {
                        Out.Execute();
                    }
                }
            });
        }
    }
}
