// Stand-in for UnityEngine.ParticleSystem (the Unity engine is not available here): nothing is drawn or simulated per
// particle; the system keeps its play state, its time and the number of particles emitted since it was last cleared.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isEmitting { get; private set; }
        public int particleCount { get; private set; }
        public float time { get; set; }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren))
            {
                system.isPlaying = true;
                system.isPaused = false;
                system.isEmitting = true;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var system in Systems(withChildren))
            {
                system.isPlaying = false;
                system.isPaused = false;
                system.isEmitting = false;
                system.time = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    system.particleCount = 0;
                }
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren))
            {
                system.isPlaying = false;
                system.isPaused = true;
            }
        }

        public void Emit(int count)
        {
            particleCount += System.Math.Max(count, 0);
        }

        /// <summary>Fast-forwards the system by t seconds (from the start when restart) and leaves it paused.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var system in Systems(withChildren))
            {
                if (restart)
                {
                    system.time = 0f;
                    system.particleCount = 0;
                }
                system.time += t;
                system.isPlaying = false;
                system.isPaused = true;
            }
        }
    }
}
