// Stand-in for DOTween (DG.Tweening), which cannot be had here: a small working replacement written from the project's calls.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A tween advanced by the hidden runner: plays on creation, eases with OutQuad (DOTween's default) and is killed on completion.</summary>
    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal readonly float duration;
        internal float elapsed;
        internal bool active = true;
        internal readonly int createdFrame;

        protected Tween(float duration)
        {
            this.duration = duration;
            createdFrame = Time.frameCount;
            TweenManager.Add(this);
        }

        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                elapsed = duration;
                Step(0f);
            }
            active = false;
        }

        /// <summary>Advances by the given seconds, applies the eased value and fires onComplete at the end.</summary>
        internal void Step(float delta)
        {
            elapsed = Math.Min(elapsed + delta, Math.Max(duration, 0f));
            var done = elapsed >= duration;
            var t = done ? 1f : elapsed / duration;
            Guard(() => Apply(1f - (1f - t) * (1f - t)));
            if (done && active)
            {
                Guard(() => onComplete?.Invoke());
                active = false;
            }
        }

        internal abstract void Apply(float easedPosition);

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
