/*
 * Forwards KapaInteractiveLogic's digging events to the tutorial base: DiggingMode passes its
 * State to InteractiveMode, and each DoDiggging event counts as performing the interactive action.
 */
using Evrofen;
using static DorvoRix.GlobalEvent;
using DorvoRix;

namespace MelriRa
{
	[ElementDefinition(Name = "Kapa Interactive Tutorial", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Kapa",
		Tooltip = "kapa interactive tutorial logic")]	
	public class KapuInteractiveTutorial : MVABaseTutorial
	{
		[HandlerEvent]
		protected void OnDiggingMode(KapaInteractiveLogic.MessageInterface.DiggingMode ev)
		{
			InteractiveMode(ev.State);
		}
		
		[HandlerEvent]
		protected void OnDigging(KapaInteractiveLogic.MessageInterface.DoDiggging ev)
		{			
			DoInteractive();
		}
	}
}
