using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;

/// <summary>
/// Handles the star pack and ad-removal purchases through Unity IAP.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener {
    [SerializeField]
    private GameObject _restorePurchaseBtn;

    [SerializeField]
    private loadingMenu _loading;

    [SerializeField]
    private Button _removeAdsButton;

    /// <summary>
    /// Static so the store stays initialized across scene loads and Awake does not set it up twice.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    private static Purchaser _live; // The Purchaser of the loaded scene; the store's answers go to it.


    private static string kRemoveAds = "com.emotion.spaceballdunk.removeads";
    private static string kStarsPackage = "com.emotion.spaceballdunk.starpackage";

    private int restoringAttemptsCount;

    private void Awake() {
        _live = this;
        if (m_StoreController == null) {
            InitializePurchasing();
        }

		// The restore button is hidden on iPhone.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
            _restorePurchaseBtn.SetActive(false);
        }
        else {
            _restorePurchaseBtn.SetActive(true);
        }

    }

    public void InitializePurchasing() {

        if (IsInitialized()) {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Stars are consumable and may be bought again; ad removal is non-consumable and bound to
        // the store account.
        builder.AddProduct(kStarsPackage, ProductType.Consumable);
        builder.AddProduct(kRemoveAds, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized() {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Only one purchase callback is held; a new purchase replaces a pending one.
    /// </summary>
    public void BuyProduct(StoreProduct product, UnityAction<bool> callBack) {

        string productId = string.Empty;

        switch (product) {
            case StoreProduct.starsPackage:
                productId = kStarsPackage;
                break;
            case StoreProduct.removeAds:
                productId = kRemoveAds;
                break;
        }

        itemBoughtCallback = callBack;
        BuyProductID(productId);
    }

    private UnityAction<bool> itemBoughtCallback;

    private void BuyProductID(string productId) {

        if (IsInitialized()) {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase == true) {

                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.

                _loading.OpenMenu("purchasing ..");

                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else {
                // The callback is cleared after use so it fires only once per purchase.
                if (itemBoughtCallback != null) {
                    itemBoughtCallback(false);
                    itemBoughtCallback = null;
                }


            }
        }
        // Otherwise ...
        else {
            if (itemBoughtCallback != null) {
                itemBoughtCallback(false);
                itemBoughtCallback = null;
            }
        }

    }

    public void RestorePurchases() {
    }
    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // A receipt for ad removal found at startup turns ads off, so the purchase carries over to
        // reinstalls.
        if (controller.products.WithID(kRemoveAds).hasReceipt) {
            AdsManager.RemoveAds();
            _restorePurchaseBtn.SetActive(false);
            _removeAdsButton.interactable = false;
        }


    }


    public void OnInitializeFailed(InitializationFailureReason error) {


    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        if (_live != this) {
            _live.OnPurchaseFailed(product, failureReason);
            return;
        }

        if (itemBoughtCallback != null) {
            itemBoughtCallback(false);
            itemBoughtCallback = null; ;
        }


        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));

        _loading.CloseMenu();
    }


    /// <summary>
    /// Validates the receipt locally with the store tangle data and an app identifier check before
    /// granting anything.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        if (_live != this) {
            return _live.ProcessPurchase(e);
        }

        _loading.CloseMenu();

        bool validPurchase = true;

        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(e.purchasedProduct.receipt);
        }
        catch (IAPSecurityException) {
            // A receipt that fails validation grants nothing, yet the transaction is still
            // completed below.
            validPurchase = false;
        }

        if (validPurchase) {

            // A waiting caller gets the result and applies it; without one, only ad removal is
            // applied here, as with purchases replayed at startup.
            if (itemBoughtCallback != null) {
                itemBoughtCallback(validPurchase);
                itemBoughtCallback = null;
            }
            else if (e.purchasedProduct.definition.id == kRemoveAds) {
                AdsManager.RemoveAds();
                _restorePurchaseBtn.SetActive(false);
            }
        }

        // Complete tells the store the purchase is finished, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }
}
