// Stand-in for Unity IAP (UnityEngine.Purchasing with its Extension and Security parts) and for the app store
// behind it. The store answers every purchase unpaid; only a test's own call to UnityPurchasing.AnswerNextPurchase
// makes it deliver or cancel one. The receipt validator refuses every receipt: there is no key, and the
// GooglePlayTangle and AppleTangle stand-ins hold none.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	/// <summary>What the store does with the next purchase.</summary>
	public enum StoreAnswer { Unpaid, Deliver, Cancel }

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
		public string id { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; set; }
		public string localizedPriceString { get; set; }
		public string localizedTitle { get; set; }
		public string localizedDescription { get; set; }
		public string isoCurrencyCode { get; set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		private static StoreAnswer nextAnswer;

		/// <summary>For tests only: how the store answers the next purchase (then it answers unpaid again).</summary>
		public static void AnswerNextPurchase(StoreAnswer answer) { nextAnswer = answer; }

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Console.WriteLine("store: products " + string.Join(", ", builder.products.Select(p => p.id)));
			Store store = new Store(listener, builder.products);
			listener.OnInitialized(store, store);
		}

		internal static StoreAnswer TakeAnswer()
		{
			StoreAnswer answer = nextAnswer;
			nextAnswer = StoreAnswer.Unpaid;
			return answer;
		}

		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener listener;
			private int transactions;

			public Store(IStoreListener listener, List<ProductDefinition> definitions)
			{
				this.listener = listener;
				foreach (ProductDefinition definition in definitions)
				{
					products.all.Add(new Product
					{
						definition = definition,
						metadata = new ProductMetadata { localizedTitle = definition.id, localizedDescription = "", localizedPriceString = "", isoCurrencyCode = "" }
					});
				}
			}

			public ProductCollection products { get; } = new ProductCollection();

			public void InitiatePurchase(string productId)
			{
				Product product = products.WithID(productId);
				product.transactionID = "transaction_" + ++transactions;
				switch (TakeAnswer())
				{
					case StoreAnswer.Deliver:
						Console.WriteLine("store: purchase " + productId + " delivered");
						product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
						listener.ProcessPurchase(new PurchaseEventArgs(product));
						break;
					case StoreAnswer.Cancel:
						Console.WriteLine("store: purchase " + productId + " cancelled");
						listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
						break;
					default:
						Console.WriteLine("store: purchase " + productId + " declined, unpaid");
						listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
						break;
				}
			}

			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

			public void RestoreTransactions(Action<bool> callback)
			{
				Console.WriteLine("store: restore, nothing was bought");
				callback(true);
			}
		}
	}
}

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}
}

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public class CrossPlatformValidator
	{
		private readonly byte[] googlePublicKey;

		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
			this.googlePublicKey = googlePublicKey;
		}

		/// <summary>Refuses every receipt: without the store's key no signature can be checked.</summary>
		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			throw new IAPSecurityException(googlePublicKey.Length == 0 ? "no public key to check the receipt with" : "receipt signature not checked");
		}
	}

	/// <summary>Holds no key.</summary>
	public static class GooglePlayTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	/// <summary>Holds no certificate.</summary>
	public static class AppleTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}
}
