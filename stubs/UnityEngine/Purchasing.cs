// Stand-in for the in-app store: it starts at once with the products it is given and answers
// unpaid: every purchase is declined. Only a test's own call (StoreStandIn.Deliver) delivers one.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        /// <summary>
        /// A plain array here; in Unity IAP this is a ProductCollection, looked up with WithID.
        /// </summary>
        Product[] products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance() => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product { definition = new ProductDefinition { id = id, type = type } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StoreStandIn(listener, builder.products.ToArray());
            StoreStandIn.last = store;
            listener.OnInitialized(store, store);
        }
    }

    public class StoreStandIn : IStoreController, IExtensionProvider
    {
        internal static StoreStandIn last;
        readonly IStoreListener listener;
        public Product[] products { get; }

        internal StoreStandIn(IStoreListener listener, Product[] products) { this.listener = listener; this.products = products; }

        public void InitiatePurchase(string productId)
        {
            var p = products.FirstOrDefault(x => x.definition.id == productId);
            if (p == null) listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
            else listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined);
        }

        /// <summary>For tests only: the store delivers a product as if it had been paid.</summary>
        public static void Deliver(string productId) =>
            last.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = last.products.First(x => x.definition.id == productId) });
    }
}
