/*
 * Plays, stops or pauses a single sound identified by name and channel, with Complete fired from
 * the engine's finish callback and StartVolume applied after play starts. It also subscribes to a
 * localized sound resource and swaps the clip on the matching AudioSource whenever the localized
 * value changes.
 */
using System;
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;
using UnityEngine.Audio;

namespace Evrofen.Elements{    
    [Serializable]
    public class SoundDefinition : IWrapperData {
        public string Name;
        public string Channel;

        public KeyValuePair<string, string> GetInfo(){
			// The label falls back to the channel when no sound name is set.
			return new KeyValuePair<string, string>("Sound", string.IsNullOrEmpty(Name) ? Channel : Name);
		}
    }

	[ElementDefinition(
		Name = "SoundSingle",
		Path = "Sound",
		Tooltip = "Play, stop or pause the selected single sound"
	)]
	public class SoundPlayStopPauseSingle : SoundControlAbstract{
		[ViewInDiagram] public SoundDefinition Sound;
		public SoundChannelMode ChannelMode;
        public Localization.LocalizedResourceDefinition Localize =
			new Localization.LocalizedResourceDefinition(Localization.LocalizationResourceType.Sound);

		public override void Constructor(){
			base.Constructor();
			Localize.SubsribeToChanged(OnLocalizeValueChanged);
		}

		protected override void PlaySound(){
            SoundEngine.Instance.PlaySoundSingle(Sound.Name, Sound.Channel, ChannelMode, Delay, ()=>{Complete.Execute();});
            SoundEngine.Instance.SetSoundVolume(StartVolume, Sound.Name, Sound.Channel);
		}

		protected override void StopSound(){
            // Stopped fires only when the sound was actually playing, so stopping an idle sound
            // emits nothing.
            if(SoundEngine.Instance.SoundIsPlaying(Sound.Name, Sound.Channel)){
                SoundEngine.Instance.StopSound(Sound.Name, Sound.Channel);
                Stopped.Execute();
            }
		}

        protected override void PauseSound(){
            if(SoundEngine.Instance.SoundIsPlaying(Sound.Name, Sound.Channel)){
                SoundEngine.Instance.PauseSound(Sound.Name, Sound.Channel);
            }
        }

		private void OnLocalizeValueChanged(object newValue){
			// The new value is cast directly, so a non-null value that is not an AudioClip throws
			// InvalidCastException.
			AudioClip audioClip = (AudioClip)newValue;
			AudioSource audioSource = SoundEngine.Instance.GetSound(Sound.Name, Sound.Channel);
			audioSource.clip = audioClip;
		}
	}
}
