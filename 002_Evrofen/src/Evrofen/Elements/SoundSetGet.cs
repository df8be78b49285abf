/*
 * Three set/get elements over SoundEngine for a sound picked by name and channel: the audio clip,
 * the pitch and the volume. Each overrides SetValue and GetValue of the shared base, which
 * supplies Sound.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements{
	[ElementDefinition(
		Name = "SoundSetGetAudioClip",
		Path = "Sound",
		Tooltip = "Set or get the audio clip of the selected sound"
	)]
	public class SoundSetGetAudioClip : SetGetSoundAbstract<VSObject>{
		protected override void SetValue(VSObject value){
			// The incoming VSObject is unwrapped to an AudioClip and assigned to the AudioSource
			// found by name and channel; unlike pitch and volume, the clip path has no
			// channel-wide branch.
			AudioClip audioClip = value.Get<AudioClip>();
			AudioSource audioSource = SoundEngine.Instance.GetSound(Sound.Name, Sound.Channel);
			audioSource.clip = audioClip;
		}

		protected override VSObject GetValue(){
			AudioSource audioSource = SoundEngine.Instance.GetSound(Sound.Name, Sound.Channel);
			return new VSObject(audioSource.clip);
		}
	}

	[ElementDefinition(
		Name = "SoundSetGetPitch",
		Path = "Sound",
		Tooltip = "Set or get the pitch of the selected sound"
	)]
	public class SoundSetGetPitch : SetGetSoundAbstract<float>{
		protected override void SetValue(float value){
			// An empty or null Name selects the channel-level overload, so one element can address
			// a whole channel or a single sound in it.
			if(string.IsNullOrEmpty(Sound.Name)){
				SoundEngine.Instance.SetSoundPitch(value, Sound.Channel);
			}
			else{
				SoundEngine.Instance.SetSoundPitch(value, Sound.Name, Sound.Channel);
			}
		}

		protected override float GetValue(){
			if(string.IsNullOrEmpty(Sound.Name)){
				return SoundEngine.Instance.GetSoundPitch(Sound.Channel);
			}
			else{
				return SoundEngine.Instance.GetSoundPitch(Sound.Name, Sound.Channel);
			}
		}
	}

	[ElementDefinition(
		Name = "SoundSetGetVolume",
		Path = "Sound",
		Tooltip = "Set or get the volume of the selected sound"
	)]
	public class SoundSetGetVolume : SetGetSoundAbstract<float>{
		protected override void SetValue(float value){
            // Same name-or-channel choice as for pitch.
            if(string.IsNullOrEmpty(Sound.Name)){
				SoundEngine.Instance.SetSoundVolume(value, Sound.Channel);
			}
			else{
				SoundEngine.Instance.SetSoundVolume(value, Sound.Name, Sound.Channel);
			}
		}

		protected override float GetValue(){
            if(string.IsNullOrEmpty(Sound.Name)){
				return SoundEngine.Instance.GetSoundVolume(Sound.Channel);
			}
			else{
				return SoundEngine.Instance.GetSoundVolume(Sound.Name, Sound.Channel);
			}
		}
	}
}
