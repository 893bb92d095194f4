// Stand-in for Unity IAP (UnityEngine.Purchasing): products all unpaid, purchases declined unless StoreStandIn.Pay was called.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
		UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IPurchasingModule { }
	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public class StandardPurchasingModule : IPurchasingModule {
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			// The product type is ignored and the store-specific id is always the plain id; Unity
			// IAP keeps the type on the definition.
			products.Add(new ProductDefinition { id = id, storeSpecificId = id });
			return this;
		}
	}

	public class ProductDefinition {
		public string id, storeSpecificId;
	}

	public class ProductMetadata {
		public string localizedPriceString, isoCurrencyCode;
		public decimal localizedPrice;
	}

	public class Product {
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase = true;
		public string receipt;
		public bool hasReceipt { get { return receipt != null; } }
	}

	public class ProductCollection {
		public Product[] all;
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct;
	}

	// Test-only hook: Pay marks a product as paid by the user of this store account; Reset forgets every payment.
	public static class StoreStandIn {
		internal static readonly HashSet<string> paid = new HashSet<string>();
		public static void Pay(string productId) { paid.Add(productId); }
		public static void Reset() { paid.Clear(); }
	}

	// Initialization answers at once, inside Initialize; the store's price list is one price for every product.
	public static class UnityPurchasing {
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			if (builder.products.Count == 0) {
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var store = new Store { listener = listener, products = new ProductCollection {
				all = builder.products.Select(d => new Product { definition = d, metadata = new ProductMetadata {
					localizedPriceString = "$1.99", localizedPrice = 1.99m, isoCurrencyCode = "USD" } }).ToArray() } };
			foreach (Product p in store.products.all)
				if (StoreStandIn.paid.Contains(p.definition.id)) p.receipt = Store.Receipt(p.definition.id);
			listener.OnInitialized(store, store);
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions {
		public IStoreListener listener;
		public ProductCollection products { get; set; }

		public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

		public void InitiatePurchase(Product product) {
			if (!StoreStandIn.paid.Contains(product.definition.id)) {
				Debug.Log("Store: payment for " + product.definition.id + " declined");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			product.receipt = Receipt(product.definition.id);
			// The result of ProcessPurchase is ignored, so Pending acts like Complete; Unity IAP
			// keeps a pending purchase and delivers it again later.
			listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
		}

		public void RestoreTransactions(Action<bool> callback) {
			// Every paid product is replayed, consumables included, and the callback always
			// reports success.
			foreach (Product p in products.all.Where(p => StoreStandIn.paid.Contains(p.definition.id))) {
				p.receipt = Receipt(p.definition.id);
				listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
			}
			callback(true);
		}

		static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// A Google Play shaped receipt: {"Store":"GooglePlay","TransactionID":..,"Payload":"{\"json\":..,\"signature\":..}"}.
		internal static string Receipt(string id) {
			string token = "standin." + id;
			string json = JsonSerializer.Serialize(new Dictionary<string, object> { { "orderId", "GPA." + token },
				{ "packageName", Application.identifier }, { "productId", id }, { "purchaseState", 0 }, { "purchaseToken", token } }, plain);
			// The signature is a bare SHA-256 hash of the json, not an RSA signature as Google
			// Play gives, so only a check that hashes the same way accepts it.
			string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
			string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json }, { "signature", signature } }, plain);
			return JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "TransactionID", token }, { "Payload", payload } }, plain);
		}
	}
}
