// Stand-in for UnityEngine.QualitySettings (the Unity engine is not available here): nothing is rendered, so the quality
// level is only kept, to be read back.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int _level;

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            _level = index;
        }

        public static int GetQualityLevel()
        {
            return _level;
        }
    }
}
