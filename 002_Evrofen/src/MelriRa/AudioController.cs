/*
 * Drives the music and sound volume parameters of an audio mixer from the game settings, from
 * external float inputs and from ad results. The Prepare input and the music or sound
 * setting-change events put each channel at 0 when its setting is on and at MIN_VOLUME when it is
 * off. External inputs pass their value straight to the mixer, but only while the matching setting
 * is on. While a non-banner ad is shown, both channels are muted; when the ad ends, 0 is restored
 * for the enabled channels. Constructor subscribes to the global event bus and Dispose
 * unsubscribes, so each construction needs a matching Dispose.
 */
using System;

using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Experimental.Audio;

using Evrofen;
using VSCorePackage = DorvoRix;



namespace MelriRa
{
    [ElementDefinition(Name = "AudioController", Path = "_MelriRa/Common", Tooltip = "audio controller")]
    public class AudioController : VSCore.Element, IDisposable
    {
        /// <summary>
        /// Value written in place of 0 to silence a channel; each path that turns a channel off
        /// writes this exact value.
        /// </summary>
        private const float MIN_VOLUME = -80f;

        //Names of volume changing parameters in mixer
        public string MusicVolumeParam;
        /// <summary>
        /// Both names are used as keys for AudioMixer.SetFloat, so they must match parameters
        /// exposed on the mixer; for a name that is not exposed, SetFloat returns false and changes
        /// nothing.
        /// </summary>
        public string SoundVolumeParam;

        //Mixer 
        public VSObject Mixer;

        //Common inputs
        public VSCorePackage.INPUT_POINT Prepare = new VSCorePackage.INPUT_POINT();

        /// <summary>
        /// Values from these inputs reach the mixer unchanged, so senders must supply them in the
        /// mixer parameter's own units.
        /// </summary>
        public VSCorePackage.INPUT_POINT<float> ExternalMusicVolume = new VSCorePackage.INPUT_POINT<float>();
        public VSCorePackage.INPUT_POINT<float> ExternalSoundVolume = new VSCorePackage.INPUT_POINT<float>();

        /// <summary>
        /// Hold the most recent external value that was accepted while the matching setting was on.
        /// </summary>
        private float _currentMusicVolume;
        private float _currentSoundVolume;

        private AudioSource _currentMusicSource;


        public override void Constructor()
        {
            // Handlers are attached here rather than at declaration because the lambdas need
            // access to this instance.
            Prepare.Handler = PrepareHandler;

			ExternalMusicVolume.Handler = value =>
				{
					// While music is off, the external value is dropped and not stored, so turning
					// music back on later sets 0 rather than this value.
					if (!Singleton<GameApp>.Instance.GameSetting.Music)
						return;

					_currentMusicVolume = value;
					SetMusicVolume(value); 
				};

			ExternalSoundVolume.Handler = value =>
				{
					if (!Singleton<GameApp>.Instance.GameSetting.Sound)
						return;

					_currentSoundVolume = value;
					SetSoundVolume(value);
				};

            // Registers this element with the global event bus so the HandlerEvent-marked methods
            // below receive their events.
            MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Subscribe(this);
        }

        #region Base

        /// <summary>
        /// Sets both channels from the settings alone and ignores earlier external values; for
        /// example, music on and sound off gives music 0 and sound MIN_VOLUME.
        /// </summary>
        void PrepareHandler()
        {
            if (Singleton<GameApp>.Instance.GameSetting.Music)
                SetMusicVolume(0);
            else
                SetMusicVolume(MIN_VOLUME);

            if (Singleton<GameApp>.Instance.GameSetting.Sound)
                SetSoundVolume(0);
            else
                SetSoundVolume(MIN_VOLUME);
        }

        #endregion

        #region Event Handlers

        [VSCore.GlobalEvent.HandlerEvent]
        void OnMusicStateChanged(GameApp.MessageInterface.Setting.MusicStateChanged ev)
        {
            // The current setting is read from GameApp instead of from the event, so the event
            // only triggers a refresh.
            if (Singleton<GameApp>.Instance.GameSetting.Music)
                SetMusicVolume(0);
            else
                SetMusicVolume(MIN_VOLUME);
        }

        [VSCore.GlobalEvent.HandlerEvent]
        void OnSoundStateChanged(GameApp.MessageInterface.Setting.SoundStateChanged ev)
        {
            if (Singleton<GameApp>.Instance.GameSetting.Sound)
                SetSoundVolume(0);
            else
                SetSoundVolume(MIN_VOLUME);
        }

	    [VSCore.GlobalEvent.HandlerEvent]
	    void OnAdsResult(GamesAds.AdsResult ev)
	    {
            // Banner ads leave the audio untouched; only other ad types go on to the switch.
            if (ev.AdsType == GamesAds.AdsTypeEnum.BANNER)
				return;
	        
			switch (ev.Result)
            {
                // Showing an ad mutes both channels whatever the settings are.
                case GamesAds.AdsResultEnum.Shown:
                    SetMusicVolume(MIN_VOLUME);
                    SetSoundVolume(MIN_VOLUME);
                    break;
                // Any of these end results restores 0 only for channels whose setting is on; a
                // disabled channel keeps MIN_VOLUME from the Shown case. Results not listed change
                // nothing.
                case GamesAds.AdsResultEnum.Finished:
                case GamesAds.AdsResultEnum.Failed:
                case GamesAds.AdsResultEnum.Closed:
                if (Singleton<GameApp>.Instance.GameSetting.Music)
						SetMusicVolume(0); 
                if (Singleton<GameApp>.Instance.GameSetting.Sound)
						SetSoundVolume(0);
                    break;
            }
	    }

        #endregion

        #region Volume management

        void SetMusicVolume(float volume)
        {
            // The AudioMixer is fetched through Mixer on every call and not cached.
            Mixer.Get<AudioMixer>().SetFloat(MusicVolumeParam, volume);
        }

        void SetSoundVolume(float volume)
        {
            Mixer.Get<AudioMixer>().SetFloat(SoundVolumeParam, volume);
        }


        #endregion

        public void Dispose()
        {
            // Without this call, the bus keeps delivering events to this element.
            MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Unsubscribe(this);
        }
    }
}
