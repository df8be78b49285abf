/*
 * Ties the water machine's interactive button to its logic: WaterMode events enable or disable the
 * button, and a press stops free movement, asks the logic to water and then raises Run.
 */
using Evrofen;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Interactive;
using static DorvoRix.GlobalEvent;


namespace MelriRa
{
    [ElementDefinition(Name = "WaterMachine Interactive GUI Logic", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/WaterMachine", Tooltip = "WaterMachine interactive GUI logic")]
    public sealed class WaterMachineInteractiveGUILogic : BaseInteractiveGUILogic
    {
        [HandlerEvent]
        private void OnWaterMode(WaterMachineInteractiveLogic.MessageInterface.WaterMode ev)
        {
            // Activate is raised only when the mode turns on; turning it off just disables the
            // button.
            if (ev.State)
                BaseEvent<Activate>.Call();

            interactiveButton.interactable = ev.State;
        }

        protected override void InteractiveButtonSpecific()
        {
            BaseEvent<MovementMode>.Call(new MovementMode(false));
            BaseEvent<WaterMachineInteractiveLogic.MessageInterface.DoWater>.Call();
            BaseEvent<Run>.Call();
        }
    }
}
