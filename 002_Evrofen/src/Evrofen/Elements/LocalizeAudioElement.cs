/*
 * Keeps a SoundEngine audio source's clip in step with a localized AudioClip. On each change
 * pushed by the localization parameter, or on a ForceUpdate that fetches the current resource by
 * tag, the clip is assigned to the source found by Sound's name and channel and Changed fires.
 * Dispose drops the subscription.
 */
using System;
using UnityEngine;
using DorvoRix;
using Evrofen.Localization;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "LocalizeAudio", Path = "Localization", Tooltip = "Localize audio clip", Color = "#64A3FBFF")]
    public class LocalizeAudioElement : Element, IDisposable
    {
        public INPUT_POINT ForceUpdate = new INPUT_POINT();
        public OUTPUT_POINT Changed = new OUTPUT_POINT();

        [ViewInDiagram]
        public LocalizedResourceDefinition LocalizationParameter = new LocalizedResourceDefinition(LocalizationResourceType.AudioClip);
        [ViewInDiagram]
        public SoundDefinition Sound;

        public override void Constructor()
        {
            LocalizationParameter.SubsribeToChanged(OnLocalizeValueChanged);
            ForceUpdate.Handler = () => { OnLocalizeValueChanged(GameLocalization.Instance.GetResourceByTag(LocalizationParameter.Tag)); };
        }

        void OnLocalizeValueChanged(object newValue)
        {
            AudioClip new_clip = (AudioClip)newValue;
            // The source is looked up on every change rather than kept, so it is whatever
            // SoundEngine returns at that moment.
            AudioSource current_source = MonoBehaviourSingleton<SoundEngine>.Instance.GetSound(Sound.Name, Sound.Channel);
            current_source.clip = new_clip;
            Changed.Execute();
        }

        public void Dispose()
        {
            LocalizationParameter.Unsubscribe();
        }
    }
}
