// Stand-in for Unity's Animator and its assets (the Unity engine is not available here): nothing is animated; the
// animator keeps its parameters, its recorder and playback state, and plays its controller's first clip (the default
// state) in a loop, sending the clip's animation events to its game object when their time is passed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public enum AnimatorRecorderMode { Offline, Playback, Record }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float time { get; set; }
    }

    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        public float frameRate { get; set; } = 60f;
        public float length { get; set; } = 1f;

        public AnimationEvent[] events
        {
            get { return _events.ToArray(); }
            set { _events.Clear(); _events.AddRange(value ?? new AnimationEvent[0]); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            _events.Add(evt);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, AnimatorControllerParameter> _parameters = new Dictionary<string, AnimatorControllerParameter>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private float _clipTime;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorRecorderMode recorderMode { get; private set; }
        public float recorderStartTime { get; set; } = -1f;
        public float recorderStopTime { get; set; } = -1f;
        public float playbackTime { get; set; } = -1f;

        static Animator()
        {
            EngineLoop.FrameEnded += () =>
            {
                foreach (var animator in Object.FindObjectsOfType<Animator>().Where(a => a.enabled))
                {
                    animator.Step(EngineLoop.FrameStep * Time.timeScale);
                }
            };
        }

        private T Get<T>(string name)
        {
            return _values.TryGetValue(name ?? "", out var value) && value is T typed ? typed : default(T);
        }

        /// <summary>
        /// In this stub, a name that the controller does not define is added on its first set, with
        /// the type of that setter. In Unity, parameters come only from the controller, and setting
        /// an unknown name adds nothing.
        /// </summary>
        private void Set(string name, AnimatorControllerParameterType type, object value)
        {
            name = name ?? "";
            if (!_parameters.ContainsKey(name))
            {
                _parameters[name] = new AnimatorControllerParameter { name = name, type = type };
            }
            _values[name] = value;
        }

        public bool GetBool(string name) => Get<bool>(name);
        public void SetBool(string name, bool value) => Set(name, AnimatorControllerParameterType.Bool, value);
        public float GetFloat(string name) => Get<float>(name);
        public void SetFloat(string name, float value) => Set(name, AnimatorControllerParameterType.Float, value);
        public int GetInteger(string name) => Get<int>(name);
        public void SetInteger(string name, int value) => Set(name, AnimatorControllerParameterType.Int, value);
        public void SetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, true);
        public void ResetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, false);

        /// <summary>
        /// This stub ignores frameCount and only marks the start time. Unity records at most that
        /// many frames into a buffer that playback replays.
        /// </summary>
        public void StartRecording(int frameCount)
        {
            recorderMode = AnimatorRecorderMode.Record;
            recorderStartTime = Time.time;
            recorderStopTime = -1f;
        }

        public void StopRecording()
        {
            if (recorderMode == AnimatorRecorderMode.Record)
            {
                recorderStopTime = Time.time;
                recorderMode = AnimatorRecorderMode.Offline;
            }
        }

        public void StartPlayback()
        {
            recorderMode = AnimatorRecorderMode.Playback;
            playbackTime = recorderStartTime;
        }

        public void StopPlayback()
        {
            recorderMode = AnimatorRecorderMode.Offline;
        }

        /// <summary>
        /// Parameters drive no transitions here, and only the first clip ever plays. Unity
        /// evaluates the controller's state machine, so states, and the clips that run, change with
        /// the parameters.
        /// </summary>
        private void Step(float deltaTime)
        {
            var clip = runtimeAnimatorController == null ? null : runtimeAnimatorController.animationClips.FirstOrDefault();
            if (clip == null || recorderMode == AnimatorRecorderMode.Playback || clip.length <= 0f)
            {
                return;
            }
            var from = _clipTime;
            var to = from + deltaTime * speed;
            foreach (var evt in clip.events)
            {
                for (var loop = 0f; loop <= to; loop += clip.length)
                {
                    var at = loop + evt.time;
                    if (at > from && at <= to)
                    {
                        gameObject.SendMessage(evt.functionName, evt.stringParameter, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            _clipTime = to % clip.length;
        }
    }
}
