namespace MelriRa
{
    /// <summary>
    /// Rate and shop promotion held by GameApp.PromoController.
    /// </summary>
    public interface IPromoController
    {
        void Initialize();

        /// <summary>
        /// Returns true when a promotion window was requested.
        /// </summary>
        bool ShowIfPossible(params object[] parameters);
    }
}
