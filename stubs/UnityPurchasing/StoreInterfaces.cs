// Stand-in for Unity IAP's store interfaces (UnityEngine.Purchasing: IStoreListener, IStoreController,
// IExtensionProvider, IPurchasingModule), which cannot be had here: the members that the game implements and calls.
namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    /// <summary>Store-specific extensions; the game calls none of them.</summary>
    public interface IExtensionProvider
    {
    }

    /// <summary>The store module that ConfigurationBuilder.Instance takes.</summary>
    public interface IPurchasingModule
    {
    }
}
