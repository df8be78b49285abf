// Stand-in for Unity's coroutine types (the Unity engine is not available here): Coroutine and the yield
// instructions, resumed by EngineLoop as Unity's player loop resumes them.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, FixedUpdate, EndOfFrame }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool finished;
        internal Coroutine parent;
        internal Coroutine child;
        internal Phase phase;
        private Func<bool> _ready;

        internal bool Ready()
        {
            return _ready == null || _ready();
        }

        /// <summary>Sets what the coroutine waits for; true when a nested routine was started and must run at once.</summary>
        internal bool Wait(object current)
        {
            phase = Phase.Update;
            var frame = Time.frameCount;
            _ready = () => Time.frameCount > frame;
            switch (current)
            {
                case WaitForSeconds wait:
                    var until = Time.time + wait.seconds;
                    _ready = () => Time.time >= until;
                    break;
                case WaitForFixedUpdate _:
                    phase = Phase.FixedUpdate;
                    var step = Time.fixedStepCount;
                    _ready = () => Time.fixedStepCount > step;
                    break;
                case WaitForEndOfFrame _:
                    phase = Phase.EndOfFrame;
                    _ready = null;
                    break;
                case Coroutine other:
                    _ready = () => other.finished;
                    break;
                case AsyncOperation operation:
                    _ready = () => operation.isDone;
                    break;
                case IEnumerator nested:
                    child = new Coroutine { owner = owner, routine = nested, parent = this };
                    EngineLoop.coroutines.Add(child);
                    return true;
            }
            return false;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
            // The end time is fixed when the object is built, so setting waitTime later changes
            // nothing in this stub, while Unity starts counting waitTime at the first check.
            _until = Time.realtimeSinceStartup + time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < _until; }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        public virtual float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
