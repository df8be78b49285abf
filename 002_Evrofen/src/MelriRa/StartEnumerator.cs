/*
 * Fires DoStart once, at the end of the frame in which Start runs, by running a coroutine on
 * CoroutineHost.
 */
using System.Collections;

using Evrofen;
using DorvoRix;

using UnityEngine;

namespace MelriRa
{
    [ElementDefinition("StartEnumerator", "_MelriRa/Common", "start with wait end of first frame")]
    public class StartEnumerator : Element
    {
        public OUTPUT_POINT DoStart = new OUTPUT_POINT();

        [ExecuteOrder(Order = 0)]
        private void Start()
        {
            CoroutineHost.StartCoroutine(WaitFrame());
        }

        IEnumerator WaitFrame()
        {
            // Waiting for the end of the frame lets the other Start methods of that frame run
            // before DoStart.
            yield return new WaitForEndOfFrame();
            DoStart.Execute();
        }
    }
}
