/*
 * Relays the water machine's events to the shared tutorial base. WaterMode's state becomes
 * InteractiveMode, and each DoWater becomes a DoInteractive call.
 */
using Evrofen;
using static DorvoRix.GlobalEvent;

namespace MelriRa
{
    [ElementDefinition(Name = "WaterMachine Interactive Tutorial",
        Path = "_MelriRa/Build with Leo/GamePlay/Interactive/WaterMachine", 
        Tooltip = "WaterMachine interactive tutorial logic")]
	
	public class WaterMachineInteractiveTutorial : MVABaseTutorial
    {
        [HandlerEvent]
        void OnWaterMode(WaterMachineInteractiveLogic.MessageInterface.WaterMode ev)
        {
            InteractiveMode(ev.State);
        }

        [HandlerEvent]
        void OnDoWater(WaterMachineInteractiveLogic.MessageInterface.DoWater ev)
        {
            DoInteractive();
        }
    }
}
