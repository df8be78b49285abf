/*
 * Relays the mixer's events to the shared tutorial base: entering or leaving a foundation toggles
 * the tutorial's interactive mode, and the fill command counts as its interactive action.
 */
using static GameApp.MessageInterface.GamePlay.Interactive;
using Evrofen;
using static DorvoRix.GlobalEvent;

namespace MelriRa
{
    /// <summary>
    /// Mixer interactive tutorial logic
    /// </summary>
    [ElementDefinition(Name = "Mixer Interactive Tutorial",
    Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Mixer",
    Tooltip = "Mixer interactive tutorial logic")]
    public class MixerInteractiveTutorial : MVABaseTutorial
    {
        [HandlerEvent]
        private void OnFillFoundationMode(MixerInteractiveLogic.MessageInterface.FillFoundationMode ev)
        {
            InteractiveMode(ev.State);
        }

        /// <summary>
        /// Fires on the same DoFillFoundation event that starts OnFillFoundation in
        /// MixerInteractiveLogic.
        /// </summary>
        [HandlerEvent]
        private void OnDoFillFoundation(MixerInteractiveLogic.MessageInterface.DoFillFoundation ev)
        {
            DoInteractive();
        }
    }
}
