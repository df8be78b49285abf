// Stand-in for UnityEngine.Keyframe (the Unity engine is not available here): the members this project calls, with Unity's documented behaviour.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }
}
