namespace MelriRa
{
    /// <summary>
    /// Push notification service held by GameApp.ExternalPushWrapper.
    /// </summary>
    public interface IPushWrapper
    {
        bool IsInitialized { get; }

        void Initialize(params object[] parameters);

        void PostInitialize();
    }
}
