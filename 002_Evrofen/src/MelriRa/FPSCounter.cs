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
        /// Start resets this to UpdateInteraval; the shown rate is renewed each time it runs out.
        /// </summary>
        private float _timeleft = 0.5f;
        private string _currentFPS = string.Empty;

        private void Start()
        {
            _timeleft = UpdateInteraval;
            _styleFPS = new GUIStyle();
        }

        private void OnGUI()
        {
            GUI.Label(new Rect(10, 10, 100, 20), _currentFPS, _styleFPS);
        }

        private void Update()
        {
            // The rate of each frame is summed, and their mean is shown once per interval.
            _timeleft -= Time.unscaledDeltaTime;
            _accumulateFPS += 1f / Time.unscaledDeltaTime;
            _frames++;

            if (_timeleft <= 0f)
            {
                _currentFPS = (_accumulateFPS / _frames).ToString("F0") + " FPS";
                _timeleft = UpdateInteraval;
                _accumulateFPS = 0f;
                _frames = 0;
            }
        }
    }
}
