/*
 * Passes helicopter events to the shared tutorial base. MoveBoxMode sets interactive mode from its
 * state, and DoMoveBox calls DoInteractive.
 */
namespace MelriRa
{
    using Evrofen;
    using DorvoRix;
    using UnityEngine;
    using UnityEngine.EventSystems;

    [ElementDefinition(Name = "Helicopter Interactive Tutorial", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Helicopter", Tooltip = "Helicopter interactive tutorial logic")]
    public class HelicopterInteractiveTutorial : MVABaseTutorial
    {
        [GlobalEvent.HandlerEvent]
        private void OnMoveBoxMode(HelicopterInteractiveLogic.MessageInterface.MoveBoxMode ev)
        {
            InteractiveMode(ev.State);
        }

        [GlobalEvent.HandlerEvent]
        private void OnDoMoveBox(HelicopterInteractiveLogic.MessageInterface.DoMoveBox ev)
        {
            DoInteractive();
        }

    }
}
