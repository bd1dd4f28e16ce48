// Stand-in for the Unity IAP plugin (UnityEngine.Purchasing, .Security, .Extension): the store initializes with the defined products and never takes a payment.
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public abstract class AbstractPurchasingModule : IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    using UnityEngine.Purchasing.Extension;

    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AmazonApps
    {
        public const string Name = "AmazonAppStore";
    }

    // Store name -> the product's id in that store.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                storeIds[store] = id;
            }
        }

        internal string ForStore(string store, string fallback)
        {
            string id;
            return storeIds.TryGetValue(store, out id) ? id : fallback;
        }

        IEnumerator<KeyValuePair<string, string>> IEnumerable<KeyValuePair<string, string>>.GetEnumerator()
        {
            return storeIds.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return storeIds.GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string priceString, string currencyCode, decimal price)
        {
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }

        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase, string transactionID, string receipt)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
            this.transactionID = transactionID;
            this.receipt = receipt;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string transactionID { get; private set; }
        public string receipt { get; private set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> all;

        internal ProductCollection(List<Product> products)
        {
            all = products;
        }

        public Product WithID(string id)
        {
            Product found = all.Find(p => p.definition.id == id);
            return found ?? all.Find(p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        private static StandardPurchasingModule instance;

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs == null ? id : storeIDs.ForStore(GooglePlay.Name, id);
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, storeId));
            return this;
        }
    }

    public abstract class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.definitions)
            {
                products.Add(new Product(definition, new ProductMetadata(LocalizedPrice(0m), "USD", 0m), true, null, null));
            }
            Host.NextFrame(() =>
            {
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                StoreController controller = new StoreController(listener, new ProductCollection(products));
                listener.OnInitialized(controller, new ExtensionProvider());
            });
        }

        // The store lists no real prices: a product without a price shows an empty string.
        private static string LocalizedPrice(decimal price)
        {
            return price > 0m ? "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : "";
        }
    }

    internal sealed class StoreController : IStoreController
    {
        private readonly IStoreListener listener;

        internal StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        // The billing stand-in never pays: every purchase is declined one frame later.
        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                Debug.LogError("[store] InitiatePurchase: no product");
                return;
            }
            Debug.Log("[store] purchase of " + product.definition.storeSpecificId + " declined (no payment)");
            Host.NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }
    }

    internal sealed class AppleExtensions : IAppleExtensions
    {
        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
        }
    }

    internal sealed class ExtensionProvider : IExtensionProvider
    {
        private readonly AppleExtensions apple = new AppleExtensions();

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (apple is T extension)
            {
                return extension;
            }
            return default(T);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public enum GooglePurchaseState
    {
        Purchased = 0,
        Cancelled = 1,
        Refunded = 2
    }

    public class IAPSecurityException : Exception
    {
        internal IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        internal GooglePlayReceipt(string productID, string transactionID, string purchaseToken, DateTime purchaseDate, GooglePurchaseState purchaseState)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseToken = purchaseToken;
            this.purchaseDate = purchaseDate;
            this.purchaseState = purchaseState;
        }

        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public string purchaseToken { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public GooglePurchaseState purchaseState { get; private set; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        internal AppleInAppPurchaseReceipt()
        {
        }

        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public string originalTransactionIdentifier { get; private set; }
        public DateTime subscriptionExpirationDate { get; private set; }
        public DateTime cancellationDate { get; private set; }
        public int quantity { get; private set; }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        // Reads a unified receipt {"Store", "TransactionID", "Payload"}; the payload may be Google's
        // {"json": "{...purchase data...}"} or the purchase data itself.
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JsonData receipt = ParseObject(unityIAPReceipt);
            if (receipt == null || !receipt.ContainsKey("Store") || !receipt.ContainsKey("TransactionID") || !receipt.ContainsKey("Payload"))
            {
                throw new IAPSecurityException("Receipt is not a unified receipt");
            }
            string store = Text(receipt["Store"]);
            if (store != UnityEngine.Purchasing.GooglePlay.Name)
            {
                throw new IAPSecurityException("Store not supported: " + store);
            }
            string transactionID = Text(receipt["TransactionID"]);
            string payload = Text(receipt["Payload"]);

            JsonData purchase = ParseObject(payload);
            if (purchase != null && purchase.ContainsKey("json"))
            {
                purchase = ParseObject(Text(purchase["json"]));
            }
            string productID = Field(purchase, "productId");
            string token = Field(purchase, "purchaseToken") ?? payload;
            DateTime date = DateTime.MinValue;
            long millis;
            if (long.TryParse(Field(purchase, "purchaseTime"), out millis))
            {
                date = DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime;
            }
            int state;
            GooglePurchaseState purchaseState = int.TryParse(Field(purchase, "purchaseState"), out state)
                ? (GooglePurchaseState)state
                : GooglePurchaseState.Purchased;
            return new IPurchaseReceipt[] { new GooglePlayReceipt(productID, transactionID, token, date, purchaseState) };
        }

        private static JsonData ParseObject(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                JsonData data = JsonMapper.ToObject(text);
                return data != null && data.IsObject ? data : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Field(JsonData data, string key)
        {
            return data != null && data.ContainsKey(key) ? Text(data[key]) : null;
        }

        private static string Text(JsonData value)
        {
            if (value == null)
            {
                return null;
            }
            return value.IsString ? (string)value : value.ToJson();
        }
    }
}
