/*
 * Controls a named sound group through SoundEngine: play starts the group with the play mode and
 * delay, then applies StartVolume to it, while stop and pause address the group by name. A Loop
 * flag turns each completion into another play.
 */
using System;
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements{
    [Serializable]
    public class SoundGroupDefinition : IWrapperData {
        public string Group;

        public KeyValuePair<string, string> GetInfo(){
			return new KeyValuePair<string, string>("Group", Group);
		}
    }
    
	[ElementDefinition(
		Name = "SoundGroup",
		Path = "Sound",
		Tooltip = "Play, stop or pause the selected sound group"
	)]
	public class SoundPlayStopPauseGroup : SoundControlAbstract{
		[ViewInDiagram] public SoundGroupDefinition Sound;
		public SoundGroupPlayMode PlayMode;
        [ViewInDiagram] public bool Loop;
		
		protected override void PlaySound(){
            SoundEngine.Instance.PlaySoundGroup(Sound.Group, PlayMode, Delay, CompleteSound);
            SoundEngine.Instance.SetSoundVolume(StartVolume, Sound.Group);
		}

		protected override void StopSound(){
            SoundEngine.Instance.StopSound(Sound.Group);

        }

        protected override void PauseSound(){
            SoundEngine.Instance.PauseSound(Sound.Group);
        }
        private void CompleteSound(){
            // With Loop set, Complete never fires; each finish replays the group, reapplying Delay
            // and StartVolume.
            if(!Loop){
                Complete.Execute();
            }
            else{
                PlaySound();
            }
        }
	}
}
