/*
 * Base for sound elements: once Constructor has wired them, the Play, Stop and Pause inputs each
 * forward to an abstract method that a subclass implements.
 */
using System;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class SoundControlAbstract : Element
    {
        public float Delay;

        /// <summary>
        /// Range limits StartVolume to 0–1 in the inspector only; Delay has no such limit.
        /// </summary>
        [Range(0f, 1f)]
        public float StartVolume = 1;

        public INPUT_POINT Play = new INPUT_POINT();
        public INPUT_POINT Stop = new INPUT_POINT();
        public INPUT_POINT Pause = new INPUT_POINT();
        /// <summary>
        /// Nothing in this class executes Complete or Stopped, so subclasses decide when they fire.
        /// </summary>
        public OUTPUT_POINT Complete = new OUTPUT_POINT();
        public OUTPUT_POINT Stopped = new OUTPUT_POINT();

        public override void Constructor()
        {
            Play.Handler = PlayHandler;
            Stop.Handler = StopHandler;
            Pause.Handler = PauseHandler;
        }

        private void PlayHandler()
        {
            PlaySound();
        }

        private void StopHandler()
        {
            StopSound();
        }

        private void PauseHandler()
        {
            PauseSound();
        }

        protected abstract void PlaySound();
        protected abstract void StopSound();
        protected abstract void PauseSound();
    }
}
