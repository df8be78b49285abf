/*
 * Graph element whose Send input, once Constructor has attached its handler, broadcasts a
 * Build.PrefixComplete gameplay message with no payload.
 */
using Evrofen;
using DorvoRix;

namespace MelriRa
{
    [ElementDefinition(Name = "Send Build Prefix Complete", Path = "_MelriRa/Build with Leo/GamePlay", Tooltip = "send build prefix complete message")]
    public class BuildPrefixComplete : Element
    {
        public INPUT_POINT Send = new INPUT_POINT();

        public BuildPrefixComplete()
        { }

        public override void Constructor()
        {
            Send.Handler = () => { GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Build.PrefixComplete>.Call(); };
        }
    }
}
