/*
 * Adds real-time play duration to PromoParameters.PlayTime and saves it about every Period
 * seconds, from construction until Dispose stops the coroutine task. The levels screen's rate
 * prompt compares this total with a setting and resets it to zero.
 */
using System;
using System.Collections;
using Evrofen;
using DorvoRix;
using static MelriRa.TaskManager;
using UnityEngine;
using Task = MelriRa.TaskManager.Task;

namespace MelriRa
{
    [ElementDefinition(Name = "Play Time", Path = "_MelriRa/Build with Leo/GamePlay",
        Tooltip = "play time save to storage")]
    public class PlayTimeController : Element, IDisposable
    {
        [ViewInDiagram] public float Period = 5;

        private ITask _playTimeTask;

        public override void Constructor()
        {
            _playTimeTask = Task.Create(PlayTimeIncrement());
            _playTimeTask.Start();
        }

        private IEnumerator PlayTimeIncrement()
        {
            float time = Time.unscaledTime;

            while (true)
            {
                yield return new WaitForSeconds(Period);
                // The elapsed unscaled time is added instead of Period, because WaitForSeconds
                // follows scaled time and may last longer or shorter in real seconds.
                Singleton<GameApp>.Instance.PromoParameters.PlayTime += Time.unscaledTime - time;
                Singleton<GameApp>.Instance.PromoParameters.Save();
                time = Time.unscaledTime;
            }
        }

        public void Dispose()
        {
            _playTimeTask.Stop();
            _playTimeTask = null;
        }
    }
}
