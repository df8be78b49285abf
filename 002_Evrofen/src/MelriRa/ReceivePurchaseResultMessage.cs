/*
 * Turns ProductPurchaseResult events into diagram outputs. Purchased carries the product name,
 * while the three failure outputs carry nothing. The element subscribes to GlobalEvent on
 * construction and unsubscribes in Dispose.
 */
using Evrofen;
using DorvoRix;
using static MelriRa.TaskManager;
using UnityEngine;

namespace MelriRa
{
    [ElementDefinition(Name = "Receive Purchase Result Message", Path = "_MelriRa/Common/IAP", Tooltip = "receive purchase result message")]
    public class ReceivePurchaseResultMessage : Element
    {
        public OUTPUT_POINT<string> Purchased = new OUTPUT_POINT<string>();
        public OUTPUT_POINT InitializationFailed = new OUTPUT_POINT();
        public OUTPUT_POINT PurchaseFailed = new OUTPUT_POINT();
        public OUTPUT_POINT ValidationFailed = new OUTPUT_POINT();

        public override void Constructor()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);
        }

        public void Dispose()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }

        [GlobalEvent.HandlerEvent]
        void OnPurchaseProductMessage(PurchaseManager.ProductPurchaseResult ev)
        {
            // Each result value fires exactly one output; the event's Message and PurchaseRawData
            // are not passed on.
            switch (ev.PurchaseResult)
            {
                case PurchaseManager.PurchaseResultEnum.Purchased:
                    Purchased.Execute(ev.ProductName);
                    break;
                case PurchaseManager.PurchaseResultEnum.ValidationFailed:
                    ValidationFailed.Execute();
                    break;
                case PurchaseManager.PurchaseResultEnum.PurchaseFailed:
                    PurchaseFailed.Execute();
                    break;
                case PurchaseManager.PurchaseResultEnum.InitializationFailed:
                    InitializationFailed.Execute();
                    break;
            }
        }
    }
}
