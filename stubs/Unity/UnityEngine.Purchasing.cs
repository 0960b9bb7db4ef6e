// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: a plain stand-in, not Unity's
// code. Its store answers unpaid: a purchase fails and a restore restores nothing. Only a test's own
// call, StandInStore.IsPaid = true, makes it paid; then a purchase or a restore of a non-consumable
// reaches IStoreListener.ProcessPurchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController inController, IExtensionProvider inExtensions);
        void OnInitializeFailed(InitializationFailureReason inError);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs inArgs);
        void OnPurchaseFailed(Product inProduct, PurchaseFailureReason inReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product inProduct);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> inCallback);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        /// <summary>
        /// This is always true here, while Unity takes it from the store's product data.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
    }

    public class ProductCollection
    {
        internal readonly List<Product> _all = new List<Product>();

        public Product WithID(string inId)
        {
            return _all.Find(delegate (Product inProduct) { return inProduct.definition.id == inId; });
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection _products = new ProductCollection();

        public static ConfigurationBuilder Instance(IPurchasingModule inModule)
        {
            // The module is ignored here; in Unity it decides which store the builder configures.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string inId, ProductType inType)
        {
            // The type is dropped here; Unity keeps it on the product's definition.
            _products._all.Add(new Product { definition = new ProductDefinition { id = inId } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener inListener, ConfigurationBuilder inBuilder)
        {
            if (inBuilder._products._all.Count == 0)
            {
                inListener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StandInStore store = new StandInStore(inListener, inBuilder._products);
            // OnInitialized is called before Initialize returns, while Unity answers later, once
            // the store replies.
            inListener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store behind IStoreController and its extensions.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>False unless a test sets it: the stand-in never takes a payment.</summary>
        public static bool IsPaid = false;

        private readonly IStoreListener _listener;

        internal StandInStore(IStoreListener inListener, ProductCollection inProducts)
        {
            _listener = inListener;
            products = inProducts;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product inProduct)
        {
            if (IsPaid)
            {
                _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = inProduct });
            }
            else
            {
                _listener.OnPurchaseFailed(inProduct, PurchaseFailureReason.PaymentDeclined);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> inCallback)
        {
            if (IsPaid)
            {
                // Every product here is a non-consumable, so each one is owned again.
                foreach (Product product in products._all)
                {
                    _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
            }
            inCallback(true);
        }
    }
}
