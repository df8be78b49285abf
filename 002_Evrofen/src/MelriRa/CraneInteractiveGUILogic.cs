/*
 * Controls the crane's interactive button from events. CatchMode enables or disables the button. A
 * press turns off free movement, then raises the catch request and the interactive run.
 */
using UnityEngine;

namespace MelriRa
{
    using DorvoRix;
    using static DorvoRix.GlobalEvent;
    using Evrofen;
    using UnityEngine.UI;
    using static GameApp.MessageInterface.GamePlay;
    using static GameApp.MessageInterface.GamePlay.Interactive;
    using Catch =
        MelriRa.CraneInteractiveLogic.MessageInterface.DoCatch;

    // ---
    [Evrofen.ElementDefinition(Name = "Crane Interactive GUI Logic",
        Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Crane",
        Tooltip = "Crane interactive GUI logic")]
    public sealed class CraneInteractiveGUILogic : BaseInteractiveGUILogic
    {
        public CraneInteractiveGUILogic()
        {
        }

        [HandlerEvent]
        private void OnCatchMode(CraneInteractiveLogic.MessageInterface.CatchMode ev)
        {
            if (ev.State)
            {
                // The Activate event is raised only when catching becomes possible, not when it
                // ends.
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.Activate>.Call();
            }

            interactiveButton.interactable = ev.State;
        }

        protected override void InteractiveButtonSpecific()
        {
            // Turns off free movement before the catch request, so the hero does not move while
            // the crane works.
            GlobalEvent.BaseEvent<MovementMode>.Call(new MovementMode(false));
            GlobalEvent.BaseEvent<Catch>.Call();
            GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.Run>.Call();
        }
    }
}
