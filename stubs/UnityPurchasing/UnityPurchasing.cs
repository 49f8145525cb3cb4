// Stand-in for Unity IAP, namespace UnityEngine.Purchasing: a store that answers unpaid. It declines every payment
// unless a test's own call sets UnityPurchasing.ApprovePayments; receipts are kept in memory for the run.
namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    // Every product of this store is a non-consumable
    public enum ProductType
    {
        NonConsumable
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        DuplicateTransaction
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;

        public bool hasReceipt
        {
            get { return UnityPurchasing.receipts.Contains(definition.id); }
        }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            productIds.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Off unless a test's own call sets it; nothing in the game or the host does
        public static bool ApprovePayments;

        internal static readonly HashSet<string> receipts = new HashSet<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener);
            foreach (string id in builder.productIds)
            {
                store.products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } });
            }
            // OnInitialized is called before Initialize returns. Unity IAP initializes
            // asynchronously and calls back later.
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        public Store(IStoreListener listener)
        {
            this.listener = listener;
        }

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(Product product)
        {
            if (!UnityPurchasing.ApprovePayments)
            {
                // The failure is reported within InitiatePurchase. The real store answers after
                // the payment flow ends.
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
            else if (product.hasReceipt)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
            }
            else
            {
                UnityPurchasing.receipts.Add(product.definition.id);
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
        }

        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        // Hands ProcessPurchase each product that has a receipt
        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product product in products.all.Where(product => product.hasReceipt))
            {
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
            callback(true);
        }
    }
}
