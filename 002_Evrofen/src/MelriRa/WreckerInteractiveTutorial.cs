/*
 * Relays the wrecker's EvacuationMode state to InteractiveMode and each DoEvacuation to
 * DoInteractive in the shared tutorial base.
 */
using Evrofen;
using static DorvoRix.GlobalEvent;

namespace MelriRa
{
    [ElementDefinition(Name = "Wrecker Interactive Tutorial",
        Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Wrecker", 
        Tooltip = "Wrecker interactive tutorial logic")]
	
	public class WreckerInteractiveTutorial : MVABaseTutorial
	{
		[HandlerEvent]
		void OnEvacuationMode(WreckerInteractiveLogic.MessageInterface.EvacuationMode ev)
		{
		    InteractiveMode(ev.State);
		}

		[HandlerEvent]
		void OnDoEvacuation(WreckerInteractiveLogic.MessageInterface.DoEvacuation ev)
		{
            DoInteractive();
        }
	}
}
