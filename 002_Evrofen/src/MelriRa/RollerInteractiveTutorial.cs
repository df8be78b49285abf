/*
 * Passes the roller's events to the base tutorial: the RolloutMode state goes to InteractiveMode
 * and each DoRollout goes to DoInteractive.
 */
using UnityEngine;
using Evrofen;
using static GameApp.MessageInterface.GamePlay;
using static DorvoRix.GlobalEvent;

namespace MelriRa
{
    [ElementDefinition(Name = "Roller Interactive Tutorial", Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Roller", Tooltip = "Roller interactive tutorial logic")]
    public class RollerInteractiveTutorial : MVABaseTutorial
    {
        [HandlerEvent]
        private void OnRolloutMode(RollerInteractiveLogic.MessageInterface.RolloutMode ev)
        {
            // True while the roller is inside a patch trigger, false after it leaves.
            InteractiveMode(ev.State);
        }

        [HandlerEvent]
        private void OnRollout(RollerInteractiveLogic.MessageInterface.DoRollout ev)
        {
            DoInteractive();
        }
    }
}
