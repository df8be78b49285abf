// Stand-in for UnityEngine.AI.NavMeshAgent (the Unity engine is not available here): there is no nav mesh; an agent with
// a destination walks straight to it at its speed, a step at the start of each frame, until it is within its stopping
// distance.
using System.Linq;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; set; }
        private Vector3 _destination;

        static NavMeshAgent()
        {
            EngineLoop.FrameStarting += () =>
            {
                foreach (var agent in Object.FindObjectsOfType<NavMeshAgent>().Where(a => a.enabled))
                {
                    agent.Step(EngineLoop.FrameStep * Time.timeScale);
                }
            };
        }

        public float remainingDistance
        {
            get { return hasPath ? Vector3.Distance(transform.position, _destination) : 0f; }
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            hasPath = true;
            return true;
        }

        private void Step(float deltaTime)
        {
            if (!hasPath || isStopped)
            {
                velocity = Vector3.zero;
                return;
            }
            var offset = _destination - transform.position;
            var distance = offset.magnitude;
            if (distance <= stoppingDistance)
            {
                velocity = Vector3.zero;
                return;
            }
            velocity = offset / distance * speed;
            transform.position = speed * deltaTime >= distance ? _destination : transform.position + velocity * deltaTime;
        }
    }
}
