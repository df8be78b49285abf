/*
 * Raises a ProductPurchase event with the name received on the ProductName input, which
 * PurchaseManager passes to the IAP wrapper's BuyProduct once it has subscribed.
 */
using Evrofen;
using DorvoRix;
using static MelriRa.TaskManager;
using UnityEngine;

namespace MelriRa
{
    [ElementDefinition(Name = "Send Purchase Product Message", Path = "_MelriRa/Common/IAP", Tooltip = "send purchase product message")]
    public class SendPurchaseProductMessage : Element
    {
        public INPUT_POINT<string> ProductName = new INPUT_POINT<string>();

        public override void Constructor()
        {
            ProductName.Handler = value => { PurchaseManager.ProductPurchase.Call(new PurchaseManager.ProductPurchase(value)); };
        }
    }
}
