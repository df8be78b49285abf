/*
 * Handles the bulldozer's interactive button: pressing it raises MovementMode(false), a bury-pit
 * request and Interactive.Run, in that order. BuryPitMode events decide whether the button can be
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using Evrofen;
using Evrofen.Common;
using DorvoRix;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.Localization;
using static GameApp.MessageInterface.Localization.UI;

namespace MelriRa
{
	[ElementDefinition(Name = "Buldozer Interactive GUI Logic", 
					   Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Buldozer", 
					   Tooltip = "Buldozer interactive GUI logic")]
	public class BuldozerInteractiveGUILogic : BaseInteractiveGUILogic
	{
		protected override void InteractiveButtonSpecific()
		{
			GlobalEvent.BaseEvent<MovementMode>.Call(new MovementMode(false));
			GlobalEvent.BaseEvent<BuldozerInteractiveLogic.MessageInterface.DoBuryPit>.Call();
			GlobalEvent.BaseEvent<Interactive.Run>.Call();
		}

		[GlobalEvent.HandlerEvent]
		protected void OnBuryPitMode(BuldozerInteractiveLogic.MessageInterface.BuryPitMode ev)
		{
			// Entering bury-pit mode also raises Interactive.Activate; leaving it only disables
			// the button.
			if (ev.State)
			{
				GlobalEvent.BaseEvent<Interactive.Activate>.Call();
			}

			interactiveButton.interactable = ev.State;
		}
	}
}
