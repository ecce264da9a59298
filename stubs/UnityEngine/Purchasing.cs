// Stand-in for the app store's billing (Unity IAP): every purchase fails unpaid; only a test's own call may make it pay.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The type argument is dropped and only the id is kept, whereas Unity IAP's
            // ProductDefinition also records the product type.
            products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>False: the store answers unpaid. Only a test sets it, to see a paid purchase handled.</summary>
        public static bool testAnswersPaid;

        class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;
            public List<ProductDefinition> products;

            public void InitiatePurchase(string productId)
            {
                Product product = new Product { definition = products.Find(p => p.id == productId) };
                if (product.definition == null) listener.OnPurchaseFailed(product, PurchaseFailureReason.Unknown);
                else if (testAnswersPaid) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = builder.products };
            // The listener gets OnInitialized at once, before Initialize returns; Unity IAP calls
            // it back later, once the store has answered.
            listener.OnInitialized(store, store);
        }
    }
}
