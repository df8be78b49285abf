/*
 * Links the roller's on-screen button to RollerInteractiveLogic: rollout-mode events enable or
 * disable the button, and pressing it turns off free movement and asks the roller logic to roll
 * out.
 */
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Interactive;
using Evrofen;
using static DorvoRix.GlobalEvent;

namespace MelriRa
{
    /// <summary>
    /// Roller interactive GUI logic
    /// </summary>
    [ElementDefinition(Name = "Roller Interactive GUI Logic",
    Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Roller",
    Tooltip = "Roller interactive GUI logic")]
    public sealed class RollerInteractiveGUILogic : BaseInteractiveGUILogic
    {
        [HandlerEvent]
        private void OnRolloutMode(RollerInteractiveLogic.MessageInterface.RolloutMode ev)
        {
            // Activate is raised only when the mode turns on; when it turns off, the button just
            // stops being interactable.
            if (ev.State) Activate.Call();
            interactiveButton.interactable = ev.State;
        }

        protected override void InteractiveButtonSpecific()
        {
            MovementMode.Call(new MovementMode(false));
            RollerInteractiveLogic.MessageInterface.DoRollout.Call();
            Run.Call();
        }
    }
}
