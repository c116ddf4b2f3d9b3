// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service that lists the products it is asked for and
// answers every purchase failed (unpaid). Only a test's own call to PurchasingTestHooks.ApproveNextPurchase makes
// one purchase succeed. Answers come on the main thread in the engine's next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
    }

    public enum InitializationFailureReason
    {
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; }
    }

    /// <summary>The store's description of a product. The store has no price list, so prices are empty.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; } = string.Empty;
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; } = new ProductMetadata();

        public bool availableToPurchase
        {
            get { return true; }
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);

        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        private ConfigurationBuilder()
        {
        }

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Lists the products asked for (all available) and hands the store to the listener.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener, builder.products.Select(d => new Product(d)).ToList());
            SdkLoop.Runner.Post(() => listener.OnInitialized(controller, controller));
        }

        private sealed class StoreController : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;

            public StoreController(IStoreListener listener, List<Product> products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; }

            /// <summary>Fails as unpaid, unless a test approved this product's next purchase.</summary>
            public void InitiatePurchase(Product product)
            {
                if (PurchasingTestHooks.TakeApproval(product.definition.id))
                {
                    SdkLoop.Runner.Post(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
                    return;
                }

                Debug.Log("[Purchasing] purchase of " + product.definition.id + " declined: unpaid");
                SdkLoop.Runner.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

        }
    }

    /// <summary>For tests only: the billing stand-in declines every purchase unless a test approves one here.</summary>
    public static class PurchasingTestHooks
    {
        private static readonly List<string> approvals = new List<string>();

        /// <summary>Lets the next purchase of this product succeed (once).</summary>
        public static void ApproveNextPurchase(string productId)
        {
            approvals.Add(productId);
        }

        internal static bool TakeApproval(string productId)
        {
            return approvals.Remove(productId);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    /// <summary>The game only names this namespace (a `using`); it holds the receipt check's exception and nothing more.</summary>
    public class IAPSecurityException : Exception
    {
    }
}
