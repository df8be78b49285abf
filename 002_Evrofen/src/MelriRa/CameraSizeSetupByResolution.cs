/*
 * Sets the main camera's orthographic size from the current screen size each time the element is
 * constructed.
 */
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
    [Evrofen.ElementDefinition("Camera Size Setup By Resolution", "_MelriRa/Common/Utils/Camera", "set orto camera size by current screen resolution")]
    public class CameraSizeSetupByResolution : Element
    {
        #region Inspector
        [Evrofen.ViewInDiagram]
        public int BaseHeight = 1025;
        [Evrofen.ViewInDiagram]
        public int BaseWidth = 1366;
        #endregion

        public override void Constructor()
        {
            // Size equals Screen.height * BaseWidth / (2 * Screen.width), so the view spans
            // BaseWidth world units across. For example, 1920x1080 gives about 384.2.
            Camera.main.orthographicSize = Screen.height / (2.0f * Screen.width / BaseWidth);
        }
    }
}
