/*
 * Checks a purchase receipt on the device with Unity's CrossPlatformValidator, which is built once
 * per instance from the Google Play and Apple tangle data and the app identifier. It reports the
 * outcome through the callback before returning.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class LocalValidator : IIAPValidator
{
    #region Filed & Property

    private CrossPlatformValidator _validator;

    public bool IsDeferredConfirmPurchase => false;

    #endregion Filed & Property

    #region IAPValidator interface

    public LocalValidator()
    {
        _validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
    }

    public void Validate(Product product, Action<Product, bool> feedbackResult)
    {
        // Stays false when the validator throws IAPSecurityException, so a rejected receipt is
        // reported to the callback as a failure instead of escaping.
        bool validateResult = false;

        try
        {
            _validator.Validate(product.receipt);
            validateResult = true;
        }
        catch (IAPSecurityException exceprion)
        {
            Debug.LogErrorFormat("[IAP]: validation exception [{0}]", exceprion.Message);
        }

        feedbackResult(product, validateResult);
    }

    #endregion IAPValidator interface
}
