// Stand-in for the OpenIAB billing plugin, as the game's shop calls it. No store is on this
// machine: init answers that billing is not supported and every purchase fails, unpaid. Only a
// test's own call to OpenIAB.PayForTest makes it answer paid, with the payload it was given or,
// to test the game's check, a forged one. Not the plugin's code.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public class Options
    {
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public class SkuDetails
    {
        public string Sku, Price;
    }

    public class Purchase
    {
        public string Sku, DeveloperPayload;
    }

    public class Inventory
    {
        internal Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
        internal Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();
        public SkuDetails GetSkuDetails(string sku) => details.TryGetValue(sku, out SkuDetails d) ? d : null;
        public Purchase GetPurchase(string sku) => purchases.TryGetValue(sku, out Purchase p) ? p : null;
    }

    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        public static event Action<string> transactionRestoredEvent;
        public static event Action restoreSucceededEvent;
        public static event Action<string> restoreFailedEvent;

        internal static void BillingSupported() => billingSupportedEvent?.Invoke();
        internal static void BillingNotSupported(string error) => billingNotSupportedEvent?.Invoke(error);
        internal static void QueryInventorySucceeded(Inventory inventory) => queryInventorySucceededEvent?.Invoke(inventory);
        internal static void PurchaseSucceeded(Purchase purchase) => purchaseSucceededEvent?.Invoke(purchase);
        internal static void PurchaseFailed(int code, string error) => purchaseFailedEvent?.Invoke(code, error);
        internal static void ConsumePurchaseSucceeded(Purchase purchase) => consumePurchaseSucceededEvent?.Invoke(purchase);
    }

    public static class OpenIAB
    {
        static bool paid;
        static string forged;

        /// <summary>For a test's own call only: the store answers paid from now on.</summary>
        public static void PayForTest(bool answerPaid, string forgedPayload = null)
        {
            paid = answerPaid;
            forged = forgedPayload;
        }

        /// <summary>
        /// Init ignores the options and their store keys and raises its event at once, inside the
        /// call, whereas the real plugin connects to a store and its events arrive later.
        /// </summary>
        public static void init(Options options)
        {
            if (paid) OpenIABEventManager.BillingSupported();
            else OpenIABEventManager.BillingNotSupported("no store on this machine");
        }

        public static void queryInventory(string[] skus)
        {
            Inventory inventory = new Inventory();
            // Each SKU gets the fixed price "-", and the query succeeds even after billing was
            // reported as unsupported; the real plugin asks the store for these details.
            foreach (string sku in skus) inventory.details[sku] = new SkuDetails { Sku = sku, Price = "-" };
            OpenIABEventManager.QueryInventorySucceeded(inventory);
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (paid) OpenIABEventManager.PurchaseSucceeded(new Purchase { Sku = sku, DeveloperPayload = forged ?? developerPayload });
            else OpenIABEventManager.PurchaseFailed(-1, "unpaid: no store on this machine");
        }

        public static void consumeProduct(Purchase purchase) => OpenIABEventManager.ConsumePurchaseSucceeded(purchase);
    }
}
