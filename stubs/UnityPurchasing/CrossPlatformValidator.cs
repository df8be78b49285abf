// Stand-in for Unity IAP's local receipt validator (UnityEngine.Purchasing.Security: CrossPlatformValidator,
// IAPSecurityException), which cannot be had here. It stays in force: a receipt passes only for Google Play, when the
// validator holds the store's public key, the payload's RSA (SHA-1) signature checks against it and the purchase is
// for this app; any other receipt, and every receipt when the key is empty, is refused with IAPSecurityException.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class CrossPlatformValidator
    {
        private readonly byte[] _googlePublicKey;
        private readonly byte[] _appleRootCert;
        private readonly string _appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _googlePublicKey = googlePublicKey;
            _appleRootCert = appleRootCert;
            _appBundleId = appBundleId;
        }

        /// <summary>Checks a Unity receipt ({"Store", "TransactionID", "Payload"}); throws IAPSecurityException if it fails.</summary>
        public void Validate(string unityIAPReceipt)
        {
            // Unlike Unity's Validate, which returns the checked purchase receipts, this stub
            // returns nothing, so the caller learns only whether IAPSecurityException was thrown.
            JObject receipt;
            try
            {
                receipt = JObject.Parse(unityIAPReceipt ?? string.Empty);
            }
            catch (Exception e)
            {
                throw new IAPSecurityException("The receipt is not valid JSON: " + e.Message);
            }

            var store = (string)receipt["Store"];
            var payload = (string)receipt["Payload"];
            if (store == GooglePlay.Name)
            {
                ValidateGooglePlay(payload);
            }
            else if (store == AppleAppStore.Name)
            {
                // Apple receipts fail here even when a root certificate is given, whereas Unity
                // checks them against that certificate and the bundle id.
                if (_appleRootCert == null || _appleRootCert.Length == 0)
                {
                    throw new IAPSecurityException("No Apple root certificate to check the receipt against.");
                }
                throw new IAPSecurityException("Apple receipts cannot be checked by this validator.");
            }
            else
            {
                throw new IAPSecurityException("Store not supported: " + store);
            }
        }

        private void ValidateGooglePlay(string payload)
        {
            if (_googlePublicKey == null || _googlePublicKey.Length == 0)
            {
                throw new IAPSecurityException("No Google Play public key to check the receipt against.");
            }

            string json;
            byte[] signature;
            try
            {
                var data = JObject.Parse(payload ?? string.Empty);
                json = (string)data["json"];
                signature = Convert.FromBase64String((string)data["signature"] ?? string.Empty);
            }
            catch (Exception e)
            {
                throw new IAPSecurityException("The Google Play payload cannot be read: " + e.Message);
            }

            if (json == null)
            {
                throw new IAPSecurityException("The Google Play payload has no purchase data.");
            }

            bool verified;
            try
            {
                using (var rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(_googlePublicKey, out _);
                    verified = rsa.VerifyData(Encoding.UTF8.GetBytes(json), signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
            }
            catch (CryptographicException e)
            {
                throw new IAPSecurityException("The Google Play public key cannot be used: " + e.Message);
            }

            if (!verified)
            {
                throw new IAPSecurityException("The Google Play signature does not match the purchase data.");
            }

            string packageName;
            try
            {
                packageName = (string)JObject.Parse(json)["packageName"];
            }
            catch (Exception e)
            {
                throw new IAPSecurityException("The Google Play purchase data cannot be read: " + e.Message);
            }

            if (packageName != _appBundleId)
            {
                throw new IAPSecurityException("The purchase is for another app: " + packageName);
            }
        }
    }
}
