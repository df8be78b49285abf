/*
 * Validates a purchase on a remote server. The Unity receipt is parsed down to the Google Play
 * purchase JSON, that JSON is posted to the URL configured as IAPValidationUrl, and the server's
 * reply decides the result passed to the callback. Because IsDeferredConfirmPurchase is true,
 * UnityIAPWrapper keeps the purchase pending until this callback runs and then confirms it.
 */
using System;
using Evrofen;
using UnityEngine;
using UnityEngine.Purchasing;

namespace MelriRa
{
    public class ServerValidator : IIAPValidator
    {
        #region Filed & Property

        /// <summary>
        /// Read from SettingDB on each access, so a changed setting takes effect on the next
        /// validation.
        /// </summary>
        private string _validateServerUrl => SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("IAPValidationUrl");

        public bool IsDeferredConfirmPurchase => true;

        #endregion Filed & Property

        #region Local type

        /// <summary>
        /// Mirrors a reply shaped as {"response":{"status":...,"message":...}} for JsonUtility,
        /// which maps JSON onto serializable classes by field name.
        /// </summary>
        [System.Serializable()]
        private class ServerValidateResult
        {
            public Response response;
        }

        [System.Serializable()]
        private class Response
        {
            public int status;
            public string message;
        }

        #endregion Local type

        #region IAPValidator interface

        public void Validate(Product product, Action<Product, bool> feedbackResult)
        {
            UnityIAPWrapper.Receipt unityReceipt = JsonUtility.FromJson<UnityIAPWrapper.Receipt>(product.receipt);
            // Payload is itself a JSON string. It is read in the Android shape, and its json field
            // is the part sent to the server.
            UnityIAPWrapper.PayloadAndroid payloadAndroid = JsonUtility.FromJson<UnityIAPWrapper.PayloadAndroid>(unityReceipt.Payload);

            Network.Instance.Request(_validateServerUrl,
                                    payloadAndroid.json,
                                    null,
                                    (value) =>
                                    {
                                        // Network's string POST passes the body even on HTTP
                                        // errors, so an error reply is still parsed here; null or
                                        // empty means there was no reply at all.
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            ServerValidateResult serverResult = JsonUtility.FromJson<ServerValidateResult>(value);
                                            if (serverResult != null)
                                            {
                                                Debug.LogErrorFormat("[IAP]: server valudate result [{0}:{1}]", serverResult.response.status, serverResult.response.message);
                                                // Only status 200 together with message "OK" counts
                                                // as valid.
                                                feedbackResult(product, serverResult.response.status == 200 && serverResult.response.message == "OK");
                                            }
                                            else
                                            {
                                                feedbackResult(product, false);
                                            }
                                        }
                                        else
                                        {
                                            feedbackResult(product, false);
                                        }
                                    },
                                    TaskManager.TaskPriorityEnum.RunOutQueue);
        }

        #endregion IAPValidator interface
    }
}
