// Stand-in for UnityEngine.Random (the Unity engine is not available here): the members this project calls, with Unity's documented behaviour.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        // min inclusive, max exclusive; returns min when they are equal, and a value in
        // (max, min] when min is greater.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)s_Random.NextInt64(min, max);
            }
            if (min > max)
            {
                return (int)(min - s_Random.NextInt64(0, (long)min - max));
            }
            return min;
        }

        // Both ends inclusive.
        public static float Range(float min, float max)
        {
            float t = s_Random.Next(0, 16777217) / 16777216f;
            return min + (max - min) * t;
        }
    }
}
