/*
 * Reports a purchase to Unity Analytics. Each of the five Set inputs stores one transaction field,
 * and Transaction sends all stored fields in one call. It executes Complete on success and
 * otherwise logs the result. Fields keep their last value across transactions.
 */
using DorvoRix;
using UnityEngine;
using UnityEngine.Analytics;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "UnityAnalyticsMonetization", Path = "Mobile", Tooltip = "Unity analytics send monetization info", Color = "#00FF86FF")]
    public class UnityAnalyticsMonetizationElement : Element
    {
        public INPUT_POINT<string> SetProductId = new INPUT_POINT<string>();
        public INPUT_POINT<float> SetPrice = new INPUT_POINT<float>();
        public INPUT_POINT<string> SetCurrency = new INPUT_POINT<string>();
        public INPUT_POINT<string> SetReceipt = new INPUT_POINT<string>();
        public INPUT_POINT<string> SetSignature = new INPUT_POINT<string>();

        public INPUT_POINT Transaction = new INPUT_POINT();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        /// <summary>
        /// Strings start empty rather than null, so a product ID or currency that was never set is
        /// sent as an empty string.
        /// </summary>
        private string _productId = string.Empty;
        private decimal _price;
        private string _currency = string.Empty;
        private string _receipt = string.Empty;
        private string _signature = string.Empty;

        public override void Constructor()
        {
            SetProductId.Handler = SetProductIdHandler;
            SetPrice.Handler = SetPriceHandler;
            SetCurrency.Handler = SetCurrencyHandler;
            SetReceipt.Handler = SetReceiptHandler;
            SetSignature.Handler = SetSignatureHandler;
            Transaction.Handler = TransactionHandler;
        }

        private void TransactionHandler()
        {
            // Receipt and signature are optional, so an empty value is passed as null; for
            // example, a receipt that was never set goes out as null rather than an empty string.
            string receipt = string.IsNullOrEmpty(_receipt) ? null : _receipt;
            string signature = string.IsNullOrEmpty(_signature) ? null : _signature;
            AnalyticsResult result = UnityEngine.Analytics.Analytics.Transaction(_productId, _price, _currency, receipt, signature);
            if (result == AnalyticsResult.Ok)
            {
                Complete.Execute();
            }
            else
            {
                Debug.LogFormat("[Evrofen VS]: error send transaction. Element[{0}], Result[{1}]", name, result);
            }
        }

        private void SetProductIdHandler(string value)
        {
            _productId = value;
        }

        private void SetPriceHandler(float value)
        {
            // Converting float to decimal keeps at most seven significant digits, e.g. 0.99f
            // becomes 0.99m; NaN or infinity makes the conversion throw OverflowException.
            _price = (decimal)value;
        }

        private void SetCurrencyHandler(string value)
        {
            _currency = value;
        }

        private void SetReceiptHandler(string value)
        {
            _receipt = value;
        }

        private void SetSignatureHandler(string value)
        {
            _signature = value;
        }
    }
}
