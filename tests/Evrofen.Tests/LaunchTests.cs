using Evrofen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Evrofen.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void Launch_ReachesTheMainScreenBehindTheLoadingScreen()
        {
            using (var host = new DiagramHost())
            {
                // No country service runs here: its request fails, and the launch goes on.
                host.IgnoredErrors.Add("[Netowrk]");
                Player.FirstScene.Load(MenuScene.PointAt(null));
                var loading = GameObject.Find("Canvas/LoadingScreen");
                var loadingText = GameObject.Find("LoadingScreen/LoadingText").GetComponent<Text>();
                EngineLoop.Frame();
                EngineLoop.Frame();
                Assert.True(loading.GetComponent<CanvasGroup>().alpha > 0f);
                Assert.Equal("Loading...", loadingText.text);
                // The launch asks the country service over real HTTP, so frames go on in real time until it
                // has answered and the main screen is shown; offline, the no-internet alert stands over it.
                var main = GameObject.Find("Canvas/MainScreen").GetComponent<CanvasGroup>();
                var alert = GameObject.Find("Canvas/AlertWindow").GetComponent<CanvasGroup>();
                Assert.True(ServiceFixture.FramesUntil(() => alert.interactable && main.alpha == 1f, 20f));
                Assert.False(loading.activeSelf);
                Assert.Equal("Play", GameObject.Find("PlayButton/Text").GetComponent<Text>().text);
                Assert.Equal(1, Singleton<GameApp>.Instance.PromoParameters.LaunchCount);
            }
        }
    }
}
