/*
 * Links the bulldozer's events to the tutorial base. The hero entering or leaving a pit sets the
 * tutorial's interactive mode, and the bury action counts as the tutorial's interaction being
 * done.
 */
using static GameApp.MessageInterface;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Interactive;
using static DorvoRix.GlobalEvent;
using UnityEngine;

namespace MelriRa
{
    [Evrofen.ElementDefinition(Name = "Buldozer Interactive Tutorial",
        Path = "_MelriRa/Build with Leo/GamePlay/Interactive/Buldozer",
        Tooltip = "Buldozer interactive tutorial logic")]
    public class BuldozerInteractiveTutorial : MVABaseTutorial
    {
        #region Interface MonoBehaviour

        #region Constructors

        public BuldozerInteractiveTutorial()
        {
        }

        #endregion

        #region Events

        #region Message

        [HandlerEvent]
        private void OnBuryPitMode(
            MelriRa.BuldozerInteractiveLogic.MessageInterface.BuryPitMode ev)
        {
            // ev.State is true on entering a pit and false on leaving it.
            InteractiveMode(ev.State);
        }

        #endregion

        #region Handler

        [HandlerEvent]
        private void OnBuryPit(MelriRa.BuldozerInteractiveLogic.MessageInterface.DoBuryPit ev)
        {
            DoInteractive();
        }

        #endregion

        #endregion

        #endregion
    }
}
