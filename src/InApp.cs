/*
 * Sets up Unity IAP at Start with two consumable hint packs and one non-consumable ad removal, and
 * keeps the controller that OnInitialized returns. Each processed purchase adds hints or turns ads
 * off, refreshes the hint count on the loaded screen and reports Complete.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store's listener: 20 and 50 hints (consumable) and the removal of ads. The store is
/// initialised at start, before the map, level and game screens read its prices.
/// </summary>
public class InApp : MonoBehaviour, IStoreListener
{
    public static InApp instance;
    /// <summary>
    /// This stays null until OnInitialized runs, so buying before that throws.
    /// </summary>
    public static IStoreController m_StoreController;

    public static string hints20 = "hints20";
    public static string hints50 = "hints50";
    public static string noads = "noads";

    void Start()
    {
        instance = this;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(hints20, ProductType.Consumable);
        builder.AddProduct(hints50, ProductType.Consumable);
        builder.AddProduct(noads, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyConsumable(string productId)
    {
        m_StoreController.InitiatePurchase(m_StoreController.products.WithID(productId));
    }

    public void BuyNonConsumable()
    {
        // Ad removal goes through the same InitiatePurchase call, using the noads product id.
        BuyConsumable(noads);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        var id = args.purchasedProduct.definition.id;

        if (id == hints20 || id == hints50)
        {
            // Adds 20 or 50 to the stored count; for example, 5 hints plus hints20 gives 25.
            PlayerPrefs.SetInt("Hints", PlayerPrefs.GetInt("Hints") + (id == hints20 ? 20 : 50));
        }
        else if (id == noads)
        {
            Admob.NoAd = true;
            // This only switches off the button on the screen that is loaded now.
            DisableNoAdsBtn();
        }

        // The hint count is refreshed after every product, ad removal included.
        switch (Application.loadedLevelName)
        {
            case "map":
                Map.instance.UpdateHintsCount();
                break;
            case "levels":
                Levels.instance.UpdateHintsCount();
                break;
            case "game":
                Game.instance.UpdateHintsCount();
                break;
        }

        // Complete tells the store the purchase is handled, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
    }

    static void DisableNoAdsBtn()
    {
        switch (Application.loadedLevelName)
        {
            case "menu":
                Menu.instance.DisableNoAdsBtn();
                break;
            case "map":
                Map.instance.DisableNoAdsBtn();
                break;
            case "levels":
                Levels.instance.DisableNoAdsBtn();
                break;
            case "game":
                Game.instance.DisableNoAdsBtn();
                break;
        }
    }
}
