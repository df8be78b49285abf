/*
 * Visual-scripting element whose Send input raises the global BuildObjectInfoComplete event with
 * no payload. GameplayGUILogic reacts by hiding the voice indicator, and IntroController reacts by
 * resuming the paused intro timeline.
 */
using static GameApp.MessageInterface.GamePlay.Intro;
using Evrofen;
using DorvoRix;
using static MelriRa.Utils;
using System;
using Task = MelriRa.TaskManager.Task;

namespace MelriRa
{
    [ElementDefinition(Name = "Send Build Object Info Complete", Path = "_MelriRa/Build with Leo/GamePlay", Tooltip = "send buidl object info complete message")]
    public class BuildObjectInfoComplete : Element
    {
        public INPUT_POINT Send = new INPUT_POINT();

        public BuildObjectInfoComplete()
        {
        }

        public override void Constructor()
        {
            this.Send.Handler = delegate ()
            {
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Intro.BuildObjectInfoComplete>.Call();
            };
        }
    }
}
