namespace MelriRa
{
    /// <summary>
    /// Grants the paid content of a purchase confirmed after its validation; held by
    /// GameApp.IAPDefferedPurchase.
    /// </summary>
    public interface IIAPDefferedPurchaseHandler
    {
        void PurchaseHandler();
    }
}
