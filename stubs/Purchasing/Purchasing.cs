// Stand-in for Unity IAP (UnityEngine.Purchasing) with a store that never takes payment: a purchase fails
// (payment declined) unless a test delivers one with FakeStore.CompletePurchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete }
	public enum InitializationFailureReason { NoProductsAvailable }
	public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

	public class ProductDefinition
	{
		public string id { get; }
		public ProductDefinition(string id) { this.id = id; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; } = "$0.01";
		public string isoCurrencyCode { get; } = "USD";
		public decimal localizedPrice { get; } = 0.01m;
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(); }
	}

	public class ProductCollection
	{
		public Product[] all { get; }
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider { }

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() => instance;
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			FakeStore.controller = new FakeStore(listener, builder.products);
			listener.OnInitialized(FakeStore.controller, FakeStore.controller);
		}
	}

	// The store behind the stand-in. Nothing is ever paid for unless a test calls CompletePurchase.
	public class FakeStore : IStoreController, IExtensionProvider
	{
		internal static FakeStore controller;
		readonly IStoreListener listener;

		public ProductCollection products { get; }

		internal FakeStore(IStoreListener listener, List<ProductDefinition> definitions)
		{
			this.listener = listener;
			products = new ProductCollection(definitions.Select(d => new Product(d)).ToArray());
		}

		public void InitiatePurchase(string productId)
		{
			Product product = products.WithID(productId);
			Debug.Log("[IAP] purchase of " + productId + ": payment declined");
			listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
		}

		/// <summary>For tests: the store delivers a paid purchase of the product, a new transaction or (given its
		/// id) one delivered before again. The transaction id; null when the store is not initialised or has no
		/// such product.</summary>
		public static string CompletePurchase(string productId, string transactionID = null)
		{
			Product product = controller?.products.WithID(productId);
			if (product == null) return null;
			product.transactionID = transactionID ?? Guid.NewGuid().ToString("N");
			// The receipt names the transaction and, in its payload, the product and the order.
			string payload = "{\"productId\":\"" + productId + "\",\"orderId\":\"" + product.transactionID + "\"}";
			product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + payload.Replace("\"", "\\\"") + "\"}";
			Debug.Log("[IAP] purchase of " + productId + " paid: " + product.transactionID);
			controller.listener.ProcessPurchase(new PurchaseEventArgs(product));
			return product.transactionID;
		}
	}
}
