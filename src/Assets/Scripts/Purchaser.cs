using System;

using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
    public static string adRemoveProductId = "cannonballs3d.adremove";

	/// <summary>
	/// Static so that the store connection survives scene reloads. Start skips initializing again
	/// once it is set.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	private void Start()
	{
		// If we haven't set up the Unity Purchasing reference
		if (m_StoreController == null)
		{
			InitializePurchasing();
		}
	}

	/// <summary>
	/// Initialize Unity purchaser on app launch
	/// </summary>
	public void InitializePurchasing()
	{
		if (IsInitialized())
		{
			// ... we are already initialized
			return;
		}

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// The id must match the product set up in the store.
		builder.AddProduct(adRemoveProductId, ProductType.NonConsumable);

		// Kick off the remainder of the set-up with an asynchrounous call
		UnityPurchasing.Initialize(this, builder);
	}

	// called from start and other buy and restore function
	private bool IsInitialized()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

    // call from ui
	public void BuyAdRemove()
	{
        Debug.Log("AdRemove button Clicked.");
		BuyProductID(adRemoveProductId);
	}

	/// <summary>
	/// Buy consumables, non-consumables and subscriptions.
	/// </summary>
	/// <param name="productId"></param>
	void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			// WithID yields null for an id the store does not know.
			Product product = m_StoreController.products.WithID(productId);

			// Ok
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase(product);
			}
			// Product not found error
			else
			{
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		// Not yet ready
		else
		{
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}

    // call from the main restore
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");

            return;
        }

        // If we are running on an Apple device ...
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Restoring is done only on Apple platforms. Elsewhere it is only logged.
            m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result.ToString() + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

	public void RestoreAdRemove()
	{
        string productId = adRemoveProductId;

		if (!IsInitialized())
		{
			// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
			Debug.Log("RestoreAdRemove: Restore FAIL. Not initialized.");

			return;
		}

		// This runs on every store initialization. A product without a receipt re-enables ads and
		// clears the saved ad-removal flag.
		Product product = m_StoreController.products.WithID(productId);

		if (product != null)
		{
			// this is static communication to the ui
			if (product.hasReceipt)
            {
                // GameController.Instance must exist when the store answers.
                GameController.Instance.AdRemovePurchased(true);

                Debug.Log("RestoreAdRemove: Restore success.");
            }
            else
            {
                GameController.Instance.AdRemovePurchased(false);

                Debug.Log("RestoreAdRemove: Product not owned. Disabling AdRemove success.");
            }
		}
		else
		{
			Debug.Log("RestoreAdRemove: product is null.");
		}
	}

	/// <summary>
	/// Called when Unity IAP is ready to make purchases after checking initialization.
	/// </summary>
	/// <param name="controller"></param>
	/// <param name="extensions"></param>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;

        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Restore it to the ui
        RestoreAdRemove();
    }

	/// <summary>
	/// Called when Unity IAP encounters an unrecoverable initialization error.
	/// </summary>
	/// <param name="error"></param>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	/// <summary>
	/// Purchase Process
	/// </summary>
	/// <param name="args"></param>
	/// <returns></returns>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// A non-consumable product has been purchased by this user.
		if (String.Equals(args.purchasedProduct.definition.id, adRemoveProductId, StringComparison.Ordinal))
		{
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			GameController.Instance.AdRemovePurchased(true);
		}
		// Or ... an unknown product has been purchased by this user.
		else
		{
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}

		// Complete is returned for every product, including unrecognized ones, so the store does
		// not deliver the purchase again.
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Called when a purchase fails.
	/// </summary>
	/// <param name="product"></param>
	/// <param name="failureReason"></param>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing this reason with the user.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

		// A duplicate transaction means the product is already owned, so ownership is read back
		// from its receipt.
		if (failureReason == PurchaseFailureReason.DuplicateTransaction)
		{
			RestoreAdRemove();
		}
	}
}
