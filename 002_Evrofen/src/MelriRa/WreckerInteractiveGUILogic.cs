/*
 * Drives the interactive button for the wrecker. EvacuationMode makes the button clickable only
 * while the truck is in a pickup zone, and it raises Activate on entry. A click disables movement,
 * then broadcasts DoEvacuation and Run in that order.
 */
using Evrofen;
using DorvoRix;
using static DorvoRix.GlobalEvent;

using UnityEngine.UI;

using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Interactive;

namespace MelriRa
{
    [ElementDefinition(Name = "Wrecker Interactive GUI Logic", 
		Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Wrecker", 
		Tooltip = "Wrecker interactive GUI logic")]

	public sealed class WreckerInteractiveGUILogic : BaseInteractiveGUILogic				 
    {
        [HandlerEvent]
        void OnEvacuationMode(WreckerInteractiveLogic.MessageInterface.EvacuationMode ev)
        {
            if (ev.State)
            {
				BaseEvent<Activate>.Call();
			}

			// Leaving the zone makes the button non-interactable, but it does not raise a matching
			// deactivate event.
			interactiveButton.interactable = ev.State;
        }

        protected override void InteractiveButtonSpecific()
        {
			BaseEvent<MovementMode>.Call(new MovementMode(false));
			BaseEvent<WreckerInteractiveLogic.MessageInterface.DoEvacuation>.Call();
			BaseEvent<GameApp.MessageInterface.GamePlay.Interactive.Run>.Call();
        }
    }
}
