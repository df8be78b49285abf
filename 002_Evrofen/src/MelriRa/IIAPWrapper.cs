/*
 * Declares the purchase service: it is set up from a product catalogue, finds and buys products by
 * name, and reports restored purchases through a success flag.
 */
using System;
using UnityEngine.Purchasing;

namespace MelriRa
{
    /// <summary>
    /// In-app purchase service held by GameApp.IAPWrapper.
    /// </summary>
    public interface IIAPWrapper
    {
        bool IsInitialized { get; }

        void Initialize(ProductsPlatformInfo productsPlatformInfo);

        Product GetProductInfo(string productName);

        void BuyProduct(string productName);

        void RestorePurchases(Action<bool> feedback);
    }
}
