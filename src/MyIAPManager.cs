using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The store: the credit bundles and special offers. A paid purchase goes to
/// GameManager.buyCoins, and credits are only given when the server verifies the receipt.
/// </summary>
public class MyIAPManager : IStoreListener
{
	// The shop's credit buttons are named after these product ids.
	static readonly string[] creditProducts = { "credits_fistful", "credits_wallet", "credits_stack", "credits_briefcase", "credits_vault", "credits_mountain" };
	static readonly string[] offerProducts = { "special_offer_1", "special_offer_2", "special_offer_3" };

	IStoreController controller;

	public bool IsInitialised
	{
		get { return controller != null; }
	}

	public MyIAPManager()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (string id in creditProducts)
		{
			builder.AddProduct(id, ProductType.Consumable);
		}
		foreach (string id in offerProducts)
		{
			builder.AddProduct(id, ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>Writes each credit bundle's store price into its button's "PriceText".</summary>
	public void DrawShopPrices()
	{
		foreach (string id in creditProducts)
		{
			GameObject.Find(id).transform.Find("PriceText").GetComponent<Text>().text = controller.products.WithID(id).metadata.localizedPriceString;
		}
	}

	public void OnPurchaseClicked(string productId)
	{
		Util.DebugLog("OnPurchaseClicked " + productId);
		controller.InitiatePurchase(productId);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Util.DebugLog("IAP initialisation failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		GameManager.instance.buyCoins(e.purchasedProduct, e.purchasedProduct.transactionID);
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Util.DebugLog("Purchase failed: " + (product == null ? "?" : product.definition.id) + " " + reason);
	}
}
