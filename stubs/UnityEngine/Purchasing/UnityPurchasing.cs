// Stand-in for Unity IAP (UnityEngine.Purchasing, a billing service) and the Google Play store behind it: purchases go unpaid unless a test calls PayNextPurchase; paid ones get a signed Google Play style receipt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.RemoveAll(p => p.id == id);
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        internal const string PackageName = "com.example.fireworks";
        static byte[] storeKey = RandomNumberGenerator.GetBytes(32);
        static Dictionary<string, string> issued = new Dictionary<string, string>();
        static bool payNext;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var definitions = builder.Products.ToList();
            Engine.Later(() =>
            {
                if (definitions.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                // Every product gets the same fixed price, currency and made-up title and is
                // offered for purchase, while the real store supplies each product's own metadata
                // and availability.
                var products = definitions.Select(d => new Product(d,
                    new ProductMetadata("$0.99", d.id, "Store product " + d.id, "USD", 0.99m), true));
                Debug.Log("[IAP] store ready with " + definitions.Count + " product(s)");
                listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new StoreExtensions());
            });
        }

        /// <summary>For tests only: the next purchase is paid (the player's payment goes through).</summary>
        public static void PayNextPurchase() { payNext = true; }

        internal static bool TakePayment() { bool paid = payNext; payNext = false; return paid; }

        /// <summary>
        /// The signature is an HMAC-SHA256 under a key drawn at startup, so only IsIssued in this
        /// same process can check it, while Google Play signs purchase data with RSA and apps
        /// verify it with the public key.
        /// </summary>
        internal static string Sign(string json)
        {
            using (var hmac = new HMACSHA256(storeKey))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(json)));
        }

        // Builds the unified receipt of a paid Google Play purchase and remembers it as issued.
        internal static string IssueReceipt(Product product, out string orderId)
        {
            orderId = "GPA." + string.Join("-", Enumerable.Range(0, 3).Select(i => RandomNumberGenerator.GetInt32(10000).ToString("D4"))) + "-" + RandomNumberGenerator.GetInt32(100000).ToString("D5");
            string json = JsonConvert.SerializeObject(new
            {
                orderId,
                packageName = PackageName,
                productId = product.definition.storeSpecificId,
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                purchaseState = 0,
                purchaseToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)),
            });
            string signature = Sign(json);
            issued[json] = signature;
            string payload = JsonConvert.SerializeObject(new { json, signature });
            return JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = orderId, Payload = payload });
        }

        /// <summary>True when this store issued that receipt json with that signature for a paid purchase.</summary>
        internal static bool IsIssued(string receiptJson, string signature)
        {
            return receiptJson != null && issued.TryGetValue(receiptJson, out string s) && s == signature;
        }
    }

    class StoreController : IStoreController
    {
        readonly IStoreListener listener;
        readonly HashSet<string> pending = new HashSet<string>();
        bool purchasing;

        public ProductCollection products { get; }

        public StoreController(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

        public void InitiatePurchase(Product product)
        {
            var known = product == null ? null : products.WithID(product.definition.id);
            if (known == null || !known.availableToPurchase) { Fail(product, PurchaseFailureReason.ProductUnavailable); return; }
            if (purchasing) { Fail(known, PurchaseFailureReason.ExistingPurchasePending); return; }
            purchasing = true;
            bool paid = UnityPurchasing.TakePayment();
            Debug.Log("[IAP] purchase of " + known.definition.id + " started");
            Engine.Later(() =>
            {
                purchasing = false;
                if (!paid) { Debug.Log("[IAP] payment declined for " + known.definition.id); listener.OnPurchaseFailed(known, PurchaseFailureReason.PaymentDeclined); return; }
                known.receipt = UnityPurchasing.IssueReceipt(known, out string orderId);
                known.transactionID = orderId;
                Debug.Log("[IAP] paid " + known.definition.id + ", order " + orderId);
                if (listener.ProcessPurchase(new PurchaseEventArgs(known)) == PurchaseProcessingResult.Pending) pending.Add(orderId);
            });
        }

        void Fail(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("[IAP] purchase failed: " + reason);
            Engine.Later(() => listener.OnPurchaseFailed(product, reason));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            string id = product?.transactionID;
            // Confirming only drops the order from the pending set and logs, while Unity IAP
            // finishes the transaction with the store.
            if (id != null && pending.Remove(id)) Debug.Log("[IAP] confirmed pending purchase " + product.definition.id + ", order " + id);
            else Debug.Log("[IAP] ConfirmPendingPurchase: no pending purchase for " + product?.definition.id);
        }
    }

    class StoreExtensions : IExtensionProvider, IAppleExtensions
    {
        public T GetExtension<T>() where T : IStoreExtension
        {
            Debug.Log("[IAP] extension " + typeof(T).Name);
            return this is T extension ? extension : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("[IAP] restore transactions: nothing to restore");
            // This always reports success with nothing restored, while the Apple store replays
            // earlier purchases through ProcessPurchase before calling back.
            Engine.Later(() => callback?.Invoke(true));
        }
    }
}
