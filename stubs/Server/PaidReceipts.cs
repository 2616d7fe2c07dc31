// Stand-in for the payment records behind the game's server: the receipts that the billing stand-in
// (Unity IAP) marked paid, only when a test's own call made a purchase paid. A receipt is named by its
// transaction id, the "orderId" of the Google Play purchase data that the game forwards (see
// GameServer.VerifyPurchase). Nothing is paid unless added here.
using System.Collections.Generic;

namespace Server
{
    public static class PaidReceipts
    {
        private static readonly HashSet<string> _paid = new HashSet<string>();

        public static void Add(string receipt)
        {
            lock (_paid)
            {
                _paid.Add(receipt);
            }
        }

        public static bool Contains(string receipt)
        {
            lock (_paid)
            {
                return _paid.Contains(receipt);
            }
        }
    }
}
