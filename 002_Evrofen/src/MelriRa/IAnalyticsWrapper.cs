/*
 * Declares the analytics service: initialization, events with an optional named parameter given as
 * text or as text and number, purchase transaction data, the user id, and session pause and
 * resume.
 */
namespace MelriRa
{
    /// <summary>
    /// Analytics service held by GameApp.AnalyticsWrapper.
    /// </summary>
    public interface IAnalyticsWrapper
    {
        bool IsInitialized { get; }

        void Initialize(params object[] parameters);

        void SendEvent(string message);

        /// <summary>
        /// isHierarhy defaults to false, so callers that omit it send the plain form.
        /// </summary>
        void SendEvent(string message, string paramName, string paramValue, bool isHierarhy = false);

        void SendEvent(string message, string paramName, string stringValue, float numberValue, bool isHierarhy = false);

        void SendTransactionData(string productName, string cartType, string productId, decimal price, string currency, string receipt, string signature);

        void SendUserId(string userId);

        void ResumeSession();

        void PauseSession();
    }
}
