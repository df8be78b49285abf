/*
 * Plays the scene's AudioSources by name through a singleton, grouped into channels by the name of
 * each source's mixer output group. Sources are collected once, in Awake, and looked up by channel
 * and GameObject name. A channel mode decides whether a call plays at once, is skipped while
 * tracked sounds play, or waits in a per-channel queue. A group is a channel whose sources play
 * one at a time, picked at random, in order or from a shuffled index queue. Completion callbacks
 * run from real-time coroutines keyed by name, and a new wait under a key cancels the old one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen
{
	public class SoundHelper
	{
		/// <summary>
		/// Maps each channel name to a map from GameObject name to source, and uses "Default" for
		/// sources with no mixer group. Only active sources are found. When one channel holds
		/// several sources with the same name, the first one found is kept and the rest are logged.
		/// </summary>
		public static IDictionary<string, Dictionary<string, AudioSource>> FindAudioSources()
		{
			Dictionary<string, Dictionary<string, AudioSource>> sourceMap =
				new Dictionary<string, Dictionary<string, AudioSource>>();
			AudioSource[] sounds = GameObject.FindObjectsOfType<AudioSource>();
			foreach (var item in sounds)
			{
				string channel = item.outputAudioMixerGroup == null ? "Default" : item.outputAudioMixerGroup.name;
				if (!sourceMap.ContainsKey(channel))
				{
					sourceMap.Add(channel, new Dictionary<string, AudioSource>());
				}

				if (!sourceMap[channel].ContainsKey(item.name))
				{
					sourceMap[channel].Add(item.name, item);
				}
				else
				{
					Debug.LogErrorFormat("duplicate sound name [{0}], clip [{1}]",
						item.name, item.clip.name);
				}
			}
			return sourceMap;
		}
	}

	public class SoundEngine : MonoBehaviourSingleton<SoundEngine>
	{
		//Channel => AudioSource
		private IDictionary<string, Dictionary<string, AudioSource>> _soundsByChannel;

		/// <summary>
		/// Holds the sources started by the limited channel modes, per channel, from play until
		/// their wait ends or StopSound removes them.
		/// </summary>
		Dictionary<string, List<AudioSource>> _playingSounds = new Dictionary<string, List<AudioSource>>();
		/// <summary>
		/// Per group, holds the next index as an int for Sequentially, or the remaining shuffled
		/// indices as a Queue&lt;int&gt; for Shuffle.
		/// </summary>
		Dictionary<string, object> _playModeData = new Dictionary<string, object>();
		/// <summary>
		/// Holds play actions per channel that wait for the tracked list to empty; PlayNextQueued
		/// runs them one at a time.
		/// </summary>
		Dictionary<string, Queue<System.Action>> _queuedSounds = new Dictionary<string, Queue<System.Action>>();

		/// <summary>
		/// Sources are collected only here, after base.Awake sets the instance, and every channel
		/// found gets a tracking list and a queue. A source that appears later is unknown to the
		/// engine.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			LoadDataBase();
			foreach (var item in GetChannels())
			{
				_playingSounds.Add(item, new List<AudioSource>());
				_queuedSounds.Add(item, new Queue<System.Action>());
			}
		}

		/// <summary>
		/// GetSound throws KeyNotFoundException for an unknown channel or name. With a delay of 0.5
		/// and a 2-second clip, feedback runs 2.5 seconds of real time after the call.
		/// </summary>
		public void PlaySoundSingle(string name, string channel = "Default",
			SoundChannelMode channelMode = SoundChannelMode.Default, float delay = 0, System.Action feedback = null)
		{
			AudioSource sound = GetSound(name, channel);
			// A source without a clip is not played, but feedback still runs at once, so a caller
			// waiting on it can continue.
			if (sound.clip == null)
			{
				Debug.LogWarningFormat("[Evrofen VS]: sound not contains AudioClip. [Sound = {0}], [Channel = {1}]", name, channel);
				feedback?.Invoke();
				return;
			}

			// The tracked play used by the limited modes. Its completion stops the source,
			// untracks it, calls feedback and then starts the next queued action, in that order,
			// so feedback sees the channel already free.
			System.Action temp = () =>
			{
				if (delay > 0)
				{
					sound.PlayDelayed(delay);
				}
				else
				{
					sound.Play();
				}
				_playingSounds[channel].Add(sound);
				// The wait is keyed by the sound name, so playing the same name again cancels the
				// earlier wait and its callback.
				StartWaitComplete(name, delay + sound.clip.length,
					() =>
					{
						sound.Stop();
						_playingSounds[channel].Remove(sound);
						feedback?.Invoke();
						PlayNextQueued(channel);
					});
			};

			switch (channelMode)
			{
				// Default mode does not track the sound in _playingSounds, so it never blocks the
				// limited modes.
				case SoundChannelMode.Default:
					if (delay > 0)
					{
						sound.PlayDelayed(delay);
					}
					else
					{
						sound.Play();
					}
					if (feedback != null)
					{
						StartWaitComplete(name, delay + sound.clip.length, feedback);
					}
					break;
				// If anything is tracked on the channel, the call is dropped, not queued, and
				// feedback is not called.
				case SoundChannelMode.ForbiddenAnyMultiply:
					if (_playingSounds[channel].Count == 0)
					{
						temp();
					}
					break;
				case SoundChannelMode.ForbiddenMultiplyBySound:
					if (!_playingSounds[channel].Contains(sound))
					{
						temp();
					}
					break;
				// Waits until the tracked sounds of the channel have ended, then plays in call order.
				case SoundChannelMode.Queue:
					if (_playingSounds[channel].Count == 0)
					{
						temp();
					}
					else
					{
						_queuedSounds[channel].Enqueue(temp);
					}
					break;
				default:
					break;
			}
		}

        /// <summary>
        /// Cancels the wait first, so this play's feedback never runs. It then untracks the source
        /// and lets the next queued action start.
        /// </summary>
        public void StopSound(string name, string channel = "Default")
        {
            AudioSource sound = GetSound(name, channel);
			StopWaitComplete(name);
            sound.Stop();
            _playingSounds[channel].Remove(sound);
            PlayNextQueued(channel);
        }

		/// <summary>
		/// Starts at most one queued action. That action tracks its source, and its own completion
		/// calls back here, so queued sounds play one after another: with A playing and B and C
		/// queued, the order is A, B, C.
		/// </summary>
		private void PlayNextQueued(string channel)
		{
			if (_playingSounds[channel].Count == 0 && _queuedSounds[channel].Count > 0)
			{
				_queuedSounds[channel].Dequeue()();
			}
		}

        /// <summary>
        /// Pausing does not stop the completion wait, so feedback and queue progress still come
        /// after the original duration.
        /// </summary>
        public void PauseSound(string name, string channel = "Default")
        {
            AudioSource sound = GetSound(name, channel);
            sound.Pause();
        }

        /// <summary>
        /// If the group is already playing, the call returns at once without feedback. The delay
        /// only lengthens the wait before feedback; the chosen source starts immediately.
        /// </summary>
        public void PlaySoundGroup(string group, SoundGroupPlayMode playMode = SoundGroupPlayMode.Random, float delay = 0, System.Action feedback = null)
        {
            if (_playingGroupSounds.ContainsKey(group))
            {
                return;
            }

			Action<IList<AudioSource>, int> temp = (list, param) =>
			{
				AudioSource sound = list[param];
				if (sound.clip == null)
				{
					Debug.LogWarningFormat("[Evrofen VS]: sound not contains AudioClip. [Sound = {0}], [Group = {1}]", sound.name, group);
					feedback?.Invoke();
					return;
				}

				sound.Play();
				_playingGroupSounds.Add(group, sound);
				float totalTime = sound.clip.length + delay;
				StartWaitComplete(group, totalTime,
					() =>
					{
						_playingGroupSounds[group].Stop();
						_playingGroupSounds.Remove(group);
						feedback?.Invoke();
					});
			};

            var sounds = GetSounds(group);
            switch (playMode)
            {
                case SoundGroupPlayMode.Random:
                    // Range with integer bounds excludes the maximum, which gives 0 to 9999. The
                    // modulo maps that into the list: 7 % 3 picks index 1.
                    temp(sounds, UnityEngine.Random.Range(0, 10000) % sounds.Count);
                    break;
                case SoundGroupPlayMode.Sequentially:
                    if (!_playModeData.ContainsKey(group))
                    {
                        _playModeData.Add(group, 0);
                    }
                    int index = (int)_playModeData[group];
                    temp(sounds, index);
                    // Wraps to the start after the last source, so with 3 sources the indices go
                    // 0, 1, 2, 0.
                    _playModeData[group] = index == sounds.Count - 1 ? 0 : index + 1;
                    break;
                case SoundGroupPlayMode.Shuffle:

					System.Action<Queue<int>> tempF = (queue) =>
					{
						int[] indices = Randomizer.RandomIndices(sounds.Count);
						for (int i = 0; i < indices.Length; i++)
						{
							queue.Enqueue(indices[i]);
						}
					};

					Queue<int> indexQueue;
					if (!_playModeData.ContainsKey(group))
					{
						Queue<int> temp2 = new Queue<int>();
						tempF(temp2);
						_playModeData.Add(group, temp2);
					}
					indexQueue = _playModeData[group] as Queue<int>;
					temp(sounds, indexQueue.Dequeue());
					// The queue is refilled as soon as it empties, so the next call always finds
					// an index to dequeue.
					if (indexQueue.Count == 0)
					{
						tempF(_playModeData[group] as Queue<int>);
					}
					break;
                default:
                    break;
            }

        }

        /// <summary>
        /// A call with a single argument picks this overload, not the named-sound one whose channel
        /// is defaulted, since the exact one-parameter match wins; PauseSound likewise.
        /// </summary>
        public void StopSound(string group = "Default")
        {
            if (_playingGroupSounds.ContainsKey(group))
            {
                AudioSource sound = _playingGroupSounds[group];
				StopWaitComplete(group);
                sound.Stop();
                _playingGroupSounds.Remove(group);
            }
        }

        public void PauseSound(string group = "Default")
        {
            if (_playingGroupSounds.ContainsKey(group))
            {
                AudioSource sound = _playingGroupSounds[group];
                sound.Pause();
            }
        }

        public float GetSoundLength(string name, string channel = "Default")
        {
            return GetSound(name, channel).clip.length;
        }

        public float GetSoundVolume(string name, string channel = "Default")
        {
            return GetSound(name, channel).volume;
        }

        public float GetSoundVolume(string group = "Default")
        {
            if (_playingGroupSounds.ContainsKey(group))
            {
                AudioSource sound = _playingGroupSounds[group];
                return sound.volume;
            }
            // A group is a channel: with nothing playing, its first source tells the channel's
            // volume. Returns -1 for an unknown or empty channel, since a real volume is never
            // negative.
            if (_soundsByChannel.ContainsKey(group) && _soundsByChannel[group].Count > 0)
            {
                return GetSounds(group)[0].volume;
            }
            return -1;
        }

        public float GetSoundPitch(string name, string channel = "Default")
        {
            return GetSound(name, channel).pitch;
        }

        public float GetSoundPitch(string group = "Default")
        {
            if (_playingGroupSounds.ContainsKey(group))
            {
                AudioSource sound = _playingGroupSounds[group];
                return sound.pitch;
            }
            if (_soundsByChannel.ContainsKey(group) && _soundsByChannel[group].Count > 0)
            {
                return GetSounds(group)[0].pitch;
            }
            return -1;
        }

        public void SetSoundVolume(float volume, string name, string channel = "Default")
        {
            GetSound(name, channel).volume = volume;
        }

        /// <summary>
        /// Sets every source of the group's channel, so the whole channel takes the volume.
        /// </summary>
        public void SetSoundVolume(float volume, string group = "Default")
        {
            if (_soundsByChannel.ContainsKey(group))
            {
                foreach (var sound in _soundsByChannel[group].Values)
                {
                    sound.volume = volume;
                }
            }
        }


        public void SetSoundPitch(float pitch, string name, string channel = "Default")
        {
            GetSound(name, channel).pitch = pitch;
        }

        public void SetSoundPitch(float pitch, string group = "Default")
        {
            if (_soundsByChannel.ContainsKey(group))
            {
                foreach (var sound in _soundsByChannel[group].Values)
                {
                    sound.pitch = pitch;
                }
            }
        }


        public bool SoundIsPlaying(string name, string channel = "Default")
        {
            return GetSound(name, channel).isPlaying;
        }

        /// <summary>
        /// Returns 0 when the source is not playing, and a paused source counts as not playing.
        /// </summary>
        public float GetSoundTime(string name, string channel = "Default")
        {
            AudioSource sound = GetSound(name, channel);
            if (sound.isPlaying)
            {
                return sound.time;
            }
            return 0;
        }

        private Dictionary<string, AudioSource> _playingGroupSounds = new Dictionary<string, AudioSource>();
		/// <summary>
		/// Holds the running completion coroutines by key. Sound names and group names share this
		/// map, so a sound and a group with the same name cancel each other's wait.
		/// </summary>
		Dictionary<string, Coroutine> _completeCoroutins = new Dictionary<string, Coroutine>();

        /// <summary>
        /// Without feedback, no wait starts. The old wait under the key is stopped before the new
        /// one is added, so Add never meets a duplicate key.
        /// </summary>
        private void StartWaitComplete(string name, float time, System.Action feedback)
        {
			if (feedback != null)
			{
				StopWaitComplete(name);
				// The coroutine yields before its callback, so the Add below always runs before
				// the callback's Remove. Removing the entry first lets feedback start a new wait
				// under the same name.
				Coroutine t = StartCoroutine(WaitForEndSound(time, () =>
				{
					_completeCoroutins.Remove(name);
					feedback();
				}));
				_completeCoroutins.Add(name, t);
			}
        }

		private void StopWaitComplete(string name)
		{
			if (_completeCoroutins.ContainsKey(name))
			{
				StopCoroutine(_completeCoroutins[name]);
				_completeCoroutins.Remove(name);
			}
		}

        private IEnumerator WaitForEndSound(float time, System.Action feedback)
        {
            yield return new WaitForSecondsRealtime(time);
            feedback();
        }
        #region public

        private void LoadDataBase()
		{
			_soundsByChannel = SoundHelper.FindAudioSources();
		}

		public AudioSource GetSound(string name, string channel = "Default")
		{
			return _soundsByChannel[channel][name];
		}

		private IList<AudioSource> GetSounds(string channel)
		{
			return new List<AudioSource>(_soundsByChannel[channel].Values);
		}

		private IList<string> GetChannels()
		{
			return new List<string>(_soundsByChannel.Keys);
		}

		#endregion
	}
}
