// Stand-in for UnityEngine.Analytics.AnalyticsResult (Unity Analytics is not available here): what an analytics call
// answers.
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }
}
