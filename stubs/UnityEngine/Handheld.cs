// Stand-in for UnityEngine.Handheld and AndroidActivityIndicatorStyle (the Unity engine is not available here): no
// spinner is drawn; the indicator's style and whether it is running are kept for a test to read.
namespace UnityEngine
{
    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

    public static class Handheld
    {
        /// <summary>The style set for the activity indicator.</summary>
        public static AndroidActivityIndicatorStyle ActivityIndicatorStyle { get; private set; } = AndroidActivityIndicatorStyle.DontShow;

        /// <summary>Whether the activity indicator is running.</summary>
        public static bool ActivityIndicatorShown { get; private set; }

        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
        {
            ActivityIndicatorStyle = style;
        }

        public static void StartActivityIndicator()
        {
            ActivityIndicatorShown = ActivityIndicatorStyle != AndroidActivityIndicatorStyle.DontShow;
        }

        public static void StopActivityIndicator()
        {
            ActivityIndicatorShown = false;
        }
    }
}
