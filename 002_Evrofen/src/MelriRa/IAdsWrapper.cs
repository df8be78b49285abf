namespace MelriRa
{
    /// <summary>
    /// Ads service held by GameApp.AdsWrapper. Ad types are passed as GamesAds.AdsTypeEnum (or
    /// its int value) inside the parameter lists.
    /// </summary>
    public interface IAdsWrapper
    {
        bool IsInitialized { get; }

        bool IsLoaded { get; }

        void Initialize(params object[] parameters);

        void Show(params object[] parameters);

        void Hide(params object[] parameters);

        void ShowTestScreen();

        void SetCustomRule<T>(string name, object value);

        bool AdsIsLoaded(object param);
    }
}
