using System.Linq;
using DorvoRix;
using UnityEngine;
using Xunit;
using GamePlay = GameApp.MessageInterface.GamePlay;

namespace Evrofen.Tests
{
    /// <summary>The shared path of the interactive levels, on the bulldozer's level (VehicleTaskTests makes it).</summary>
    public class InteractiveLevelTests
    {
        /// <summary>
        /// Only the blocks from the current one on get their gameplay; while the vehicle drives on, a block whose place
        /// point has scrolled past the board jumps behind the last one and gets gameplay again.
        /// </summary>
        [Fact]
        public void Road_PreparesTheBlocksAfterTheCurrentOneAndRecyclesThePassedOnes()
        {
            using (var level = VehicleTaskTests.Level("Buldozer", 1))
            {
                level.Host.Link(level.Controller, "PrepareBlockGameplay", level.Host.Probe(1), "DataMessage");
                level.Run();
                Assert.Equal(new[] { "Block2" }, level.Host.Values(1).Select(b => ((GameObject)b).name));
                Assert.Equal(new[] { 25f }, level.Sites().Select(s => s.transform.position.x));

                // The camera follows the vehicle until the first block's place point (x 10), but not the second's
                // (x 20), is past the board (-2.5 in viewport).
                var camera = Camera.main.transform;
                var halfWidth = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0.5f, 10f)).x - camera.position.x;
                camera.position = new Vector3(15f + 6f * halfWidth, camera.position.y, camera.position.z);
                level.Press(true);
                EngineLoop.Run(0.1f);
                level.Press(false);

                Assert.Equal(30f, GameObject.Find("Block0").transform.position.x);
                Assert.Equal(10f, GameObject.Find("Block1").transform.position.x);
                Assert.Equal(new[] { "Block2", "Block0" }, level.Host.Values(1).Select(b => ((GameObject)b).name));
            }
        }

        /// <summary>
        /// A touch on the character plays the signal once: touches while its sound plays are ignored, and the sound's
        /// end (SoundChannelMode.NO calls back) lets the next touch play it again.
        /// </summary>
        [Fact]
        public void Signal_PlaysAgainOnlyAfterItsSoundHasEnded()
        {
            using (var level = VehicleTaskTests.Level("Buldozer"))
            {
                var visual = GameObject.Find("VisualSound").GetComponent<ParticleSystem>();
                var sound = GameObject.Find("Signal").GetComponent<AudioSource>();
                level.Run();
                EngineLoop.Run(0.55f);
                Assert.True(visual.isPlaying && sound.isPlaying);

                visual.Stop();
                GlobalEvent.BaseEvent<GamePlay.Interactive.PersonageTouch>.Call();
                Assert.False(visual.isPlaying);

                EngineLoop.Run(0.5f);
                Assert.False(sound.isPlaying);
                GlobalEvent.BaseEvent<GamePlay.Interactive.PersonageTouch>.Call();
                Assert.True(visual.isPlaying && sound.isPlaying);
            }
        }

        /// <summary>When the level's diagram goes, its vehicle HUD stops answering the vehicle's events.</summary>
        [Fact]
        public void Hud_LeavesWithItsLevel()
        {
            using (var level = VehicleTaskTests.Level("Buldozer"))
            {
                level.Run();
                var activated = 0;
                GlobalEvent.Instance.Subscribe<GamePlay.Interactive.Activate>(e => activated++);
                Object.DestroyImmediate(level.Host.Controller);

                GlobalEvent.BaseEvent<MelriRa.BuldozerInteractiveLogic.MessageInterface.BuryPitMode>.Call(new MelriRa.BuldozerInteractiveLogic.MessageInterface.BuryPitMode(true));
                Assert.Equal(0, activated);
            }
        }
    }
}
