/*
 * The Kapa version of the interactive button. DiggingMode events turn the button on or off, and a
 * true state also raises Interactive.Activate.
 */
namespace MelriRa
{
    using Evrofen;
    using DorvoRix;
    using UnityEngine;
    using UnityEngine.UI;

    [ElementDefinition(Name = "Kapa Interactive GUI Logic", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Kapa", Tooltip = "Kapa interactive GUI logic")]
    public sealed class KapaInteractiveGUILogic : BaseInteractiveGUILogic
    {
        [GlobalEvent.HandlerEvent]
        private void OnDiggingMode(KapaInteractiveLogic.MessageInterface.DiggingMode ev)
        {
            if (ev.State)
            {
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.Activate>.Call();
            }

            interactiveButton.interactable = ev.State;
        }

        /// <summary>
        /// Unlike the helicopter version, a press does not change MovementMode; it only raises
        /// DoDiggging and then Interactive.Run.
        /// </summary>
        protected override void InteractiveButtonSpecific()
        {
            GlobalEvent.BaseEvent<KapaInteractiveLogic.MessageInterface.DoDiggging>.Call();
            GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.Run>.Call();
        }
    }
}
