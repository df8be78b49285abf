/*
 * Connects the destructor's interactive button to its gameplay events. A DestructionMode event
 * enables or disables the button by its state and also sends Interactive.Activate when true.
 * Pressing the button stops player movement, requests destruction, and then announces that the
 * interactive is running.
 */
using Evrofen;
using static DorvoRix.GlobalEvent;
using UnityEngine.UI;

namespace MelriRa
{
    [ElementDefinition(Name = "Destructor Interactive GUI Logic",
        Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Destructor",
        Tooltip = "Destructor interactive GUI logic")]
    public sealed class DestructorInteractiveGUILogic: BaseInteractiveGUILogic
    {
        [HandlerEvent]
        void OnDestructionMode(DestructorInteractiveLogic.MessageInterface.DestructionMode ev)
        {
            if (ev.State)
                GameApp.MessageInterface.GamePlay.Interactive.Activate.Call();

            interactiveButton.interactable = ev.State;
        }

        protected override void InteractiveButtonSpecific()
        {
            // MovementMode false goes out before DoDestruction, so player movement is already off
            // when destruction starts.
            GameApp.MessageInterface.GamePlay.MovementMode.Call(new GameApp.MessageInterface.GamePlay.MovementMode(false));
            DestructorInteractiveLogic.MessageInterface.DoDestruction.Call();
            GameApp.MessageInterface.GamePlay.Interactive.Run.Call();
        }
    }
}
