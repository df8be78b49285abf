/*
 * Builds a two-language localization asset in code and checks that switching language updates a
 * text, an image, a sprite renderer, a raw image and an audio source. Diagram elements wire the
 * asset and each target together through linked object variables. A start element starts a
 * half-second delay, and the delay's end sends index 1 to SetLanguage. The first asserts, right
 * after Run, therefore see language 0, and those after one more second of frames see language 1.
 * Probes 1 and 2 record the resource element's values and the audio element's Changed signals.
 */
using System.Collections.Generic;
using System.Linq;
using Evrofen.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Evrofen.Tests
{
    public class LocalizationElementTests
    {
        /// <summary>
        /// Each value goes into the field that matches the resource type declared for its tag in
        /// data.Tags, so "title" fills StringData and "flag" fills SpriteData.
        /// </summary>
        private static LanguageData Language(string name, string title, Sprite flag, Texture background, AudioClip voice)
        {
            return new LanguageData
            {
                Name = name,
                Resources = new List<LocalizationResource>
                {
                    new LocalizationResource { Tag = "title", StringData = title },
                    new LocalizationResource { Tag = "flag", SpriteData = flag },
                    new LocalizationResource { Tag = "background", TextureData = background },
                    new LocalizationResource { Tag = "voice", AudioData = voice },
                }
            };
        }

        /// <summary>
        /// Turns the element's localization on for one tag and links its UnityObject variable to an
        /// object variable holding the target component. Returns the element id that host.Add gave.
        /// </summary>
        private static string Localize(DiagramHost host, string type, string tag, Object target)
        {
            var element = host.Add(type, new { LocalizationParameter = new { IsUsed = true, Tag = tag } });
            host.LinkVariable(element, "UnityObject", host.Add("VariableVSObject", new { _value = host.Object(target) }));
            return element;
        }

        [Fact]
        public void SwitchingLanguage_UpdatesTextSpriteTextureAndAudioTags()
        {
            using (var host = new DiagramHost())
            {
                var texture = new Texture2D(2, 2);
                // Both sprites are cut from one texture but with different rects, so they are
                // distinct objects and the asserts can tell the two languages apart.
                var sprites = new[] { Sprite.Create(texture, new Rect(0, 0, 2, 2), Vector2.zero), Sprite.Create(texture, new Rect(0, 0, 1, 1), Vector2.zero) };
                var textures = new Texture[] { new Texture2D(4, 4), new Texture2D(8, 8) };
                // The two clips are created with the same 100 samples, one channel and 100 Hz and
                // differ only in name. Like the sprites and textures, each language has its own
                // object.
                var clips = new[] { AudioClip.Create("hello", 100, 1, 100, false), AudioClip.Create("hallo", 100, 1, 100, false) };
                var data = ScriptableObject.CreateInstance<LocalizationData>();
                data.Tags = new List<LocalizationTagParameter>
                {
                    new LocalizationTagParameter { Name = "title", ResourceType = LocalizationResourceType.Text },
                    new LocalizationTagParameter { Name = "flag", ResourceType = LocalizationResourceType.Sprite },
                    new LocalizationTagParameter { Name = "background", ResourceType = LocalizationResourceType.Texture },
                    new LocalizationTagParameter { Name = "voice", ResourceType = LocalizationResourceType.AudioClip },
                };
                // English is index 0 and Deutsch is index 1, so the SendInt value of 1 below
                // selects Deutsch.
                data.Languages = new List<LanguageData>
                {
                    Language("English", "Hello", sprites[0], textures[0], clips[0]),
                    Language("Deutsch", "Hallo", sprites[1], textures[1], clips[1]),
                };
                var text = new GameObject("title").AddComponent<Text>();
                // This text gets the tag "unknown", which is not in data.Tags. Its text must stay
                // "as is" and the log must report the missing tag.
                var untagged = new GameObject("untagged").AddComponent<Text>();
                untagged.text = "as is";
                var image = new GameObject("flag").AddComponent<Image>();
                // The Image and the SpriteRenderer both use the "flag" tag, so one tag drives two
                // kinds of component.
                var spriteRenderer = new GameObject("flag2").AddComponent<SpriteRenderer>();
                var rawImage = new GameObject("background").AddComponent<RawImage>();
                var voice = new GameObject("voice").AddComponent<AudioSource>();

                var languages = host.Add("LanguagesElement");
                host.LinkVariable(languages, "UnityObject", host.Add("VariableVSObject", new { _value = host.Object(data) }));
                Localize(host, "LocalizeTextElement", "title", text);
                Localize(host, "LocalizeTextElement", "unknown", untagged);
                Localize(host, "LocalizeImageElement", "flag", image);
                Localize(host, "LocalizeSpriteElement", "flag", spriteRenderer);
                Localize(host, "LocalizeRawImageElement", "background", rawImage);
                // The audio element names its target through a Sound setting, source "voice" on
                // the Default channel, instead of a linked UnityObject variable.
                var audio = host.Add("LocalizeAudioElement", new { LocalizationParameter = new { IsUsed = true, Tag = "voice" }, Sound = new { Name = "voice", Channel = "Default" } });
                // Reads the "flag" tag as a Sprite on its own. Its ResourceValue goes to probe 1,
                // which the test expects to hold one sprite per language applied.
                var resource = host.Add("LocalizationResourceElement", new { LocalizationTag = new { Tag = "flag", ResourceType = (int)LocalizationResourceType.Sprite, LocalizationDataAssetGUID = "data" } });
                host.Link(resource, "ResourceValue", host.Probe(1), "DataMessage");
                host.Link(audio, "Changed", host.Probe(2), "EmptyMessage");
                var german = host.Add("SendInt", new { Value = 1 });
                var delay = host.Add("DelayElement", new { Delay = 0.5f });
                // Start → 0.5 s delay → SendInt 1 → SetLanguage, so the switch lands inside the
                // one second run at 205.
                host.Link(host.Add("StartElement"), "DoStart", delay, "Start");
                host.Link(delay, "Complete", german, "Input");
                host.Link(german, "Output", languages, "SetLanguage");

                host.Run();
                // The sprite renderer is left out of this first check; only after the switch is it
                // asserted.
                Assert.Equal(new object[] { "Hello", sprites[0], textures[0], clips[0] }, new object[] { text.text, image.sprite, rawImage.texture, voice.clip });

                // One second of frames passes the 0.5 s delay, so the German values are applied by
                // the next asserts.
                EngineLoop.Run(1f);
                Assert.Equal(new object[] { "Hallo", sprites[1], sprites[1], textures[1], clips[1] },
                    new object[] { text.text, image.sprite, spriteRenderer.sprite, rawImage.texture, voice.clip });
                Assert.Equal(new object[] { sprites[0], sprites[1] }, host.Values(1).Select(v => ((VSObject)v).Get<Sprite>()).ToArray());
                // Changed fires twice, once for the initial language and once for the switch.
                Assert.Equal(2, host.Count(2));
                Assert.Equal("as is", untagged.text);
                Assert.Contains(host.Log, l => l.Contains("tag not found [unknown]"));
            }
        }
    }
}
