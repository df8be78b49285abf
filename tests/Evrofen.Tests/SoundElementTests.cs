/*
 * Checks the sound elements through DiagramHost. Each test puts AudioSources with generated clips
 * into the scene, adds elements by type name with anonymous settings, and links their outputs to
 * other inputs and to numbered probes. It then runs the host and advances time with EngineLoop.Run
 * before checking the sources, the probe counts and values, and host.Errors. An element finds its
 * sound by Name and Channel, given as the source object's name and its mixer group name, with
 * "Default" meaning no group at all. Time adds up across the Run calls of one test, so each check
 * sees the state at the sum of the runs so far.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Evrofen.Tests
{
    public class SoundElementTests
    {
        /// <summary>A scene source with a clip of the given length, on a mixer group named by the channel (none for Default).</summary>
        private static AudioSource Source(string name, string channel, float seconds)
        {
            // The object's name is what an element's Sound.Name has to match.
            var source = new GameObject(name).AddComponent<AudioSource>();
            // The clip is mono at 1000 samples a second, so seconds * 1000 samples last exactly
            // that long: 1f gives 1000 samples and a one-second clip.
            source.clip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
            if (channel != "Default")
            {
                // Each call makes a fresh group, so two sources on the same channel name hold
                // different group objects until a test makes them share one, as the Voice, Music
                // and pitch tests do.
                source.outputAudioMixerGroup = new AudioMixerGroup { name = channel };
            }
            return source;
        }


        [Fact]
        public void Sounds_PlayStopPauseReportTheirEndAndKeepTheirChannelMode()
        {
            using (var host = new DiagramHost())
            {
                var voiceGroup = new AudioMixerGroup { name = "Voice" };
                var a = Source("a", "Voice", 1f);
                var b = Source("b", "Voice", 1f);
                // a and b now share one group object instead of the two separate groups Source
                // made for them.
                b.outputAudioMixerGroup = a.outputAudioMixerGroup = voiceGroup;
                var c = Source("c", "Default", 1f);
                var m1 = Source("m1", "Music", 1f);
                var m2 = Source("m2", "Music", 1f);
                // m2 joins m1's group, so the Music group holds two sounds for the group element
                // to play in turn.
                m2.outputAudioMixerGroup = m1.outputAudioMixerGroup;

                var start = host.Add("StartElement");
                // a and b both queue on Voice, so b is expected to wait until a has finished.
                var queued1 = host.Add("SoundPlayStopPauseSingle", new { Sound = new { Name = "a", Channel = "Voice" }, ChannelMode = (int)SoundChannelMode.Queue });
                var queued2 = host.Add("SoundPlayStopPauseSingle", new { Sound = new { Name = "b", Channel = "Voice" }, ChannelMode = (int)SoundChannelMode.Queue });
                // free and stopped both address c: free plays it in NO mode, while stopped only
                // ever receives Stop.
                var free = host.Add("SoundPlayStopPauseSingle", new { Sound = new { Name = "c", Channel = "Default" }, ChannelMode = (int)SoundChannelMode.NO });
                var stopped = host.Add("SoundPlayStopPauseSingle", new { Sound = new { Name = "c", Channel = "Default" } });
                // The group plays Music's sounds one after another and gives each of them the
                // start volume 0.5.
                var group = host.Add("SoundPlayStopPauseGroup", new { Sound = new { Group = "Music" }, PlayMode = (int)SoundGroupPlayMode.Sequentially, StartVolume = 0.5f });
                // No source is named nope, so playing this element is expected to fail.
                var missing = host.Add("SoundPlayStopPauseSingle", new { Sound = new { Name = "nope", Channel = "Voice" } });
                var quarter = host.Add("DelayElement", new { Delay = 0.25f });
                var late = host.Add("DelayElement", new { Delay = 2.6f });
                foreach (var sound in new[] { queued1, queued2, free, group })
                {
                    host.Link(start, "DoStart", sound, "Play");
                }
                host.Link(start, "DoStart", quarter, "Start");
                host.Link(start, "DoStart", late, "Start");
                // At 0.25 s the group pauses its current sound, and c is stopped through the other
                // element.
                host.Link(quarter, "Complete", group, "Pause");
                host.Link(quarter, "Complete", stopped, "Stop");
                // The 2.6 s delay puts the failing Play after every other sound has ended.
                host.Link(late, "Complete", missing, "Play");
                host.Link(queued1, "Complete", host.Probe(1), "EmptyMessage");
                host.Link(queued2, "Complete", host.Probe(2), "EmptyMessage");
                host.Link(free, "Complete", host.Probe(3), "EmptyMessage");
                host.Link(stopped, "Stopped", host.Probe(4), "EmptyMessage");

                // Half a second: the quarter-second delay has fired and the 2.6 s one has not.
                host.Run(0.5f);
                // The queued b waits for a; c played at once and was stopped; the group paused its first sound.
                Assert.True(a.isPlaying);
                Assert.False(b.isPlaying);
                Assert.False(c.isPlaying);
                Assert.Equal(1, host.Count(4));
                Assert.False(m1.isPlaying);
                // m1 was paused at 0.25 s, so its playhead stays near 0.25 although half a second
                // has passed.
                Assert.InRange(m1.time, 0.2f, 0.3f);
                // m2 has not played yet but already carries the group's start volume.
                Assert.Equal(new[] { 0.5f, 0.5f }, new[] { m1.volume, m2.volume });

                // At 1.5 s a's one-second clip has ended: Complete reaches probe 1 once and b
                // starts. c's Complete stays silent because c was stopped before its end.
                EngineLoop.Run(1f);
                Assert.Equal(1, host.Count(1));
                Assert.True(b.isPlaying);
                Assert.Equal(0, host.Count(3));

                // b started near 1 s, so at 2.5 s its clip has ended too, with no error so far.
                EngineLoop.Run(1f);
                Assert.Equal(1, host.Count(2));
                Assert.Empty(host.Errors);

                // At 2.7 s the late delay has fired, and the missing sound's failure shows up in
                // host.Errors as a KeyNotFoundException.
                EngineLoop.Run(0.2f);
                Assert.Contains(host.Errors, e => e.Contains("KeyNotFoundException"));
                // Clearing leaves host.Errors empty when the host is disposed.
                host.Errors.Clear();
            }
        }

        [Fact]
        public void StoppedSounds_FreeTheirChannelQueueAndGroup()
        {
            using (var host = new DiagramHost())
            {
                // a is reached only by its name and channel; the test keeps no reference to it.
                Source("a", "Voice", 1f);
                var b = Source("b", "Voice", 1f);
                var m = Source("m", "Music", 1f);
                var start = host.Add("StartElement");
                // ForbiddenAnyMultiply on a and Queue on b: b has to wait on Voice while a plays.
                var only = host.Add("SoundPlayStopPauseSingle", new { Sound = new { Name = "a", Channel = "Voice" }, ChannelMode = (int)SoundChannelMode.ForbiddenAnyMultiply });
                var queued = host.Add("SoundPlayStopPauseSingle", new { Sound = new { Name = "b", Channel = "Voice" }, ChannelMode = (int)SoundChannelMode.Queue });
                var group = host.Add("SoundPlayStopPauseGroup", new { Sound = new { Group = "Music" } });
                var quarter = host.Add("DelayElement", new { Delay = 0.25f });
                foreach (var sound in new[] { only, queued, group })
                {
                    host.Link(start, "DoStart", sound, "Play");
                }
                host.Link(start, "DoStart", quarter, "Start");
                // Stopping a at 0.25 s has to release the Voice queue for b.
                host.Link(quarter, "Complete", only, "Stop");
                // The last argument orders the two links on the same output, so the group is
                // stopped first and then played again.
                host.Link(quarter, "Complete", group, "Stop", 0);
                host.Link(quarter, "Complete", group, "Play", 1);

                host.Run(0.5f);

                // b can only be playing if stopping a freed the queue.
                Assert.True(b.isPlaying);
                // The group plays again after its stop instead of staying stopped.
                Assert.True(m.isPlaying);
            }
        }

        [Fact]
        public void ChannelParameter_SetsAndGetsTheMixerParameter()
        {
            using (var host = new DiagramHost())
            {
                var mixer = new AudioMixer();
                // The mixer reaches the element through a VariableVSObject linked to its
                // UnityObject input.
                var variable = host.Add("VariableVSObject", new { _value = host.Object(mixer) });
                var parameter = host.Add("SoundChannelSetGetParameter", new { HideFlag = 0, Parameter = "MusicVolume", Value = -10f });
                host.LinkVariable(parameter, "UnityObject", variable);
                host.Link(host.Add("StartElement"), "DoStart", parameter, "SetInternal");
                // Get is chained on CompleteSet, so the read happens after the write.
                host.Link(parameter, "CompleteSet", parameter, "Get");
                host.Link(parameter, "ReturnValue", host.Probe(1), "DataMessage");

                host.Run();

                // Exactly one value arrives, the -10 that was just set.
                Assert.Equal(new object[] { -10f }, host.Values(1));
            }
        }

        [Fact]
        public void VolumeAndPitch_SetAndGetForOneSoundAndForAWholeChannel()
        {
            using (var host = new DiagramHost())
            {
                var a = Source("a", "Voice", 1f);
                var b = Source("b", "Voice", 1f);
                // b shares a's group, so the Voice channel volume reaches both sources.
                b.outputAudioMixerGroup = a.outputAudioMixerGroup;
                var start = host.Add("StartElement");
                // With only a Channel and no Name, the volume is applied to every source on Voice.
                var channelVolume = host.Add("SoundSetGetVolume", new { Sound = new { Channel = "Voice" }, Value = 0.25f });
                var soundPitch = host.Add("SoundSetGetPitch", new { Sound = new { Name = "b", Channel = "Voice" }, Value = 2f });
                // The link orders 0, 1 and 2 run both sets before the Get.
                host.Link(start, "DoStart", channelVolume, "SetInternal", 0);
                host.Link(start, "DoStart", soundPitch, "SetInternal", 1);
                host.Link(start, "DoStart", soundPitch, "Get", 2);
                host.Link(soundPitch, "ReturnValue", host.Probe(1), "DataMessage");

                host.Run();

                Assert.Equal(new[] { 0.25f, 0.25f }, new[] { a.volume, b.volume });
                // Pitch was set on b alone, so a keeps the default of 1.
                Assert.Equal(new[] { 1f, 2f }, new[] { a.pitch, b.pitch });
                Assert.Equal(new object[] { 2f }, host.Values(1));
            }
        }
    }
}
