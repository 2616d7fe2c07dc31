// Part of the Unity IAP stand-in (not Unity API): whether a purchase is paid, and the receipt of a
// paid one. Every purchase is unpaid unless a test's own call marked the next one paid.
using System;

namespace UnityEngine.Purchasing
{
    public static class StandInBilling
    {
        static bool _payNext;

        /// <summary>
        /// Stand-in member, called only by tests: the next InitiatePurchase is paid. No start,
        /// setting or player command can call it.
        /// </summary>
        public static void PayNextPurchase()
        {
            _payNext = true;
        }

        internal static bool TakePayment()
        {
            bool paid = _payNext;
            _payNext = false;
            return paid;
        }

        /// <summary>
        /// A receipt as Unity IAP gives it on Google Play: the purchase data JSON ("json", with a new
        /// "orderId") and its "signature" in the "Payload" string. The order id is registered with
        /// the stand-in game server as paid.
        /// </summary>
        internal static string PaidReceipt(string productId)
        {
            string orderId = "GPA." + Guid.NewGuid().ToString("N");
            string json = "{\"orderId\":" + Quote(orderId) + ",\"productId\":" + Quote(productId)
                + ",\"purchaseTime\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ",\"purchaseState\":0,\"purchaseToken\":" + Quote(Guid.NewGuid().ToString("N")) + "}";
            string payload = "{\"json\":" + Quote(json) + ",\"signature\":\"stand-in\"}";
            Server.PaidReceipts.Add(orderId);
            return "{\"Store\":\"GooglePlay\",\"TransactionID\":" + Quote(orderId) + ",\"Payload\":" + Quote(payload) + "}";
        }

        static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>EngineLoop.Reset: no purchase marked paid.</summary>
        internal static void Reset()
        {
            _payNext = false;
        }
    }
}
