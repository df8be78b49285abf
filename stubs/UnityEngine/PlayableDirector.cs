// Stand-in for UnityEngine.Playables.PlayableDirector and PlayState (the Unity engine is not available here): no
// timeline is played; the director keeps its play state and the length of its timeline, which the host sets.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        /// <summary>The timeline's length in seconds (set by the host, as the timeline asset would give it).</summary>
        public double duration { get; set; }

        public PlayState state { get; private set; } = PlayState.Paused;

        public void Play()
        {
            state = PlayState.Playing;
        }

        public void Pause()
        {
            state = PlayState.Paused;
        }

        public void Resume()
        {
            state = PlayState.Playing;
        }

        public void Stop()
        {
            state = PlayState.Paused;
        }
    }
}
