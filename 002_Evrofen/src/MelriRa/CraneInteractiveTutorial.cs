/*
 * Forwards the crane's events to the shared tutorial base: the CatchMode state goes to
 * InteractiveMode, and a DoCatch request triggers DoInteractive.
 */
using static DorvoRix.GlobalEvent;
using Evrofen;

namespace MelriRa
{
    [ElementDefinition(Name = "Crane Interactive Tutorial",
        Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Crane",
        Tooltip = "Crane interactive tutorial logic")]
    public class CraneInteractiveTutorial: MVABaseTutorial
    {
        [HandlerEvent]
        void OnCatchMode(CraneInteractiveLogic.MessageInterface.CatchMode ev)
        {
            InteractiveMode(ev.State);
        }

        [HandlerEvent]
        void OnDoCatch(CraneInteractiveLogic.MessageInterface.DoCatch ev)
        {
            DoInteractive();
        }
    }
}
