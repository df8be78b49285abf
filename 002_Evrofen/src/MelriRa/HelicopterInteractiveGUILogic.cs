/*
 * Connects the helicopter's interactive button to the move-box flow. MoveBoxMode events from
 * HelicopterInteractiveLogic turn the button on or off, and a true state also raises
 * Interactive.Activate.
 */
namespace MelriRa
{
    using Evrofen;
    using DorvoRix;
    using UnityEngine;
    using UnityEngine.UI;

    [ElementDefinition(Name = "Helicopter Interactive GUI Logic", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Helicopter", Tooltip = "Helicopter interactive GUI logic")]
    public sealed class HelicopterInteractiveGUILogic : BaseInteractiveGUILogic
    {
        [GlobalEvent.HandlerEvent]
        private void OnMoveBoxMode(HelicopterInteractiveLogic.MessageInterface.MoveBoxMode ev)
        {
            if (ev.State)
            {
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.Activate>.Call();
            }

            interactiveButton.interactable = ev.State;
        }

        /// <summary>
        /// A press turns off free movement, asks the logic to carry the box with DoMoveBox, and
        /// then raises Interactive.Run.
        /// </summary>
        protected override void InteractiveButtonSpecific()
        {
            GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.MovementMode>.Call(new GameApp.MessageInterface.GamePlay.MovementMode(false));
            GlobalEvent.BaseEvent<HelicopterInteractiveLogic.MessageInterface.DoMoveBox>.Call();
            GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.Run>.Call();
        }

    }
}
