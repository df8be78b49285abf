// Stand-in for DOTween (DG.Tweening), which cannot be had here: a small working replacement written from the project's calls.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Holds the active tweens and the hidden [DOTween] object whose Update advances them once per frame.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static TweenRunner _runner;

        static TweenManager()
        {
            EngineLoop.ResetHooks += () => tweens.Clear();
        }

        internal static void Add(Tween tween)
        {
            if (_runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
        }

        /// <summary>Tweens start on the frame after their creation, then advance by the scaled frame time.</summary>
        internal static void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.active && tween.createdFrame < Time.frameCount)
                {
                    tween.Step(Time.deltaTime);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update();
        }
    }
}
