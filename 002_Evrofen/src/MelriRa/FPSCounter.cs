using UnityEngine;

namespace MelriRa
{
    [Evrofen.ElementDefinition("FPS Counter", "_MelriRa/Common/Utils", "show fps counter")]
    public class FPSCounter : DorvoRix.Element
    {
        public float UpdateInteraval = 0.5F;

        private float _accumulateFPS;
        private int _frames;
        private GUIStyle _styleFPS;
        /// <summary>
        /// Start resets this to UpdateInteraval. OnGUI and Update are empty, so nothing is counted
        /// or drawn.
        /// </summary>
        private float _timeleft = 0.5f;
        private string _currentFPS = string.Empty;

        private void Start()
        {
            _timeleft = UpdateInteraval;
        }

        private void OnGUI()
        {
        }

        private void Update()
        {
        }
    }
}
