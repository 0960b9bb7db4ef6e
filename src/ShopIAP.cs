/*
 * Sells a single non-consumable product through Unity IAP. InitializePurchasing registers the
 * product and starts initialization with this object as the listener. OnInitialized stores the
 * controller and the extensions; until then, BuyProductNoAds and RestorePurchases only log and
 * return. Both bought and restored products arrive at ProcessPurchase, which raises
 * OnProductNoAdsPurchased for this product's id, and each event is raised only if something has
 * subscribed to it.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using DaburuTools.Utils;

/// <summary>
/// Sells the one non-consumable "no ads" product through Unity IAP and raises its events on the
/// store's answers.
/// </summary>
public class ShopIAP : MonoBehaviour, IStoreListener
{
    public const string PRODUCT_NO_ADS = "no_ads";

    private IStoreController _storeController = null;
    private IExtensionProvider _storeExtensionProvider = null;

    public GenericVoidDelegate OnShopIAPInitSuccess;
    public GenericVoidDelegate OnShopIAPInitFail;
    public GenericVoidDelegate OnProductNoAdsPurchased;

    public void InitializePurchasing()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(PRODUCT_NO_ADS, ProductType.NonConsumable);
        // Initialization finishes later: Unity IAP then calls OnInitialized or OnInitializeFailed
        // on this listener.
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProductNoAds()
    {
        if (_storeController == null)
        {
            Debug.Log("BuyProductNoAds failed: purchasing is not initialized.");
            return;
        }

        Product product = _storeController.products.WithID(PRODUCT_NO_ADS);
        // WithID gives null for an id the store does not know, and availableToPurchase is false
        // when the store cannot sell the product.
        if (product != null && product.availableToPurchase)
        {
            Debug.Log("Purchasing product: " + product.definition.id);
            _storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("BuyProductNoAds failed: the product is not available for purchase.");
        }
    }

    /// <summary>
    /// A restored "no ads" comes back through ProcessPurchase.
    /// </summary>
    public void RestorePurchases()
    {
        if (_storeExtensionProvider == null)
        {
            Debug.Log("RestorePurchases failed: purchasing is not initialized.");
            return;
        }

        // The callback's result tells only whether the restore request ran; any restored product
        // comes through ProcessPurchase.
        _storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(delegate (bool inResult)
        {
            Debug.Log("RestorePurchases finished: " + inResult);
        });
    }

    public void OnInitialized(IStoreController inController, IExtensionProvider inExtensions)
    {
        _storeController = inController;
        _storeExtensionProvider = inExtensions;
        if (OnShopIAPInitSuccess != null) OnShopIAPInitSuccess();
    }

    public void OnInitializeFailed(InitializationFailureReason inError)
    {
        Debug.Log("Purchasing failed to initialize: " + inError);
        if (OnShopIAPInitFail != null) OnShopIAPInitFail();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs inArgs)
    {
        if (inArgs.purchasedProduct.definition.id == PRODUCT_NO_ADS)
        {
            if (OnProductNoAdsPurchased != null) OnProductNoAdsPurchased();
        }
        else
        {
            Debug.Log("Unrecognized product: " + inArgs.purchasedProduct.definition.id);
        }

        // Complete tells Unity IAP the purchase is finished so it is not delivered again, and this
        // holds for unrecognized ids too.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product inProduct, PurchaseFailureReason inReason)
    {
        Debug.Log("Purchase of " + inProduct.definition.id + " failed: " + inReason);
    }
}
