using System;
using UnityEngine.Purchasing;

/// <summary>
/// Receipt check used by the purchase wrapper; created through GameApp.IoC.
/// </summary>
public interface IIAPValidator
{
    /// <summary>
    /// True when the result comes later, so the purchase is confirmed only once it arrives.
    /// </summary>
    bool IsDeferredConfirmPurchase { get; }

    void Validate(Product product, Action<Product, bool> feedbackResult);
}
