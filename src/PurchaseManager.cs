/*
 * Awake registers the three ids as consumables and starts Unity IAP with this object as listener.
 * controller stays null until OnInitialized, so a purchase asked for before then, or after a
 * failed start, only writes a log line. Each delivered purchase goes to the handlers subscribed to
 * the static event at that moment.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The shop's store: starts it with the three crystal packs, buys one when a pack button calls
/// BuyConsumable, and raises OnPurchaseConsumable when the store delivers a purchase.
/// </summary>
public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public static event Action<PurchaseEventArgs> OnPurchaseConsumable;

    /// <summary>
    /// Order matters: the shop gives pack button i the id at index i.
    /// </summary>
    public static readonly string[] consumables = { "silent_hero.5_crystals", "silent_hero.12_crystals", "silent_hero.35_crystals" };

    IStoreController controller;

    void Awake()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance();
        foreach (string id in consumables) builder.AddProduct(id, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyConsumable(string productId)
    {
        if (controller != null) controller.InitiatePurchase(productId);
        else Debug.Log("store not ready");
    }

    public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
    {
        controller = storeController;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("store failed to start: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (OnPurchaseConsumable != null) OnPurchaseConsumable(e);
        // Complete is returned whatever the handlers do, so the store treats each delivered
        // purchase as finished.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("purchase failed: " + reason);
    }
}
