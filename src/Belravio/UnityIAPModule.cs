/*
 * Adapts Unity IAP to the game's IAPModule. OnInitialize registers the configured products and
 * starts UnityPurchasing; its OnInitialized stores the controller and extensions that Purchase,
 * Restore and GetMetadata rely on. Each purchase outcome, from ProcessPurchase after receipt
 * validation or from OnPurchaseFailed, goes through invokePurchasedListener to the one-shot
 * per-purchase callback and then to the shared Listener. An optional UnityIAPCallback, created by
 * name from config, decides whether a validated purchase is completed or left pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace Belravio
{
	/// <summary>
	/// Unity IAP Module
	/// </summary>
	public class UnityIAPModule : IAPModule, IStoreListener
	{
		/// <summary>
		/// Optional game hook created in OnInitialize. While it is null, no validated purchase is
		/// reported as Success.
		/// </summary>
		private UnityIAPCallback callback;

		private IStoreController controller;
		private IExtensionProvider extensions;
		private Action<IAPProduct, IAPResult> onPurchasedCallback;

		private IAPListener Listener = new IAPListener();

		public UnityIAPModule() : base()
		{
		}

		#region Public Methods

		public void Purchase(IAPProduct product, Action<IAPProduct, IAPResult> callback = null)
		{
			// Until OnInitialized has stored the controller, a purchase is reported as Failed at
			// once.
			if(controller == null)
			{
				if(callback != null)
				{
					callback(product, IAPResult.Failed);
				}
				return;
			}

			// Only one callback is held; a second Purchase before the first resolves replaces it.
			onPurchasedCallback = callback;

			string productId = IAPProductIdConverter.ToProductIdString(product);
			controller.InitiatePurchase(productId);
		}

		public void Restore(Action<bool> callback = null)
		{
			// Uses the Apple extension from the extensions field, which is set only in
			// OnInitialized.
			extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => 
				{
					if(callback != null)
					{
						callback(result);
					}
				});
		}

		public IAPMetadata GetMetadata(IAPProduct product)
		{
			if(controller == null)
			{
				return null;
			}

			string productId = IAPProductIdConverter.ToProductIdString(product);

			ProductMetadata metadata = controller.products.WithID(productId).metadata;

			// Copies the store's localized fields into the game's own metadata type.
			IAPMetadata iapMetadata = 
				new IAPMetadata
			{
				LocalizedPrice = metadata.localizedPrice,
				LocalizedPriceString = metadata.localizedPriceString,
				LocalizedTitle = metadata.localizedTitle,
				LocalizedDescription = metadata.localizedDescription,
				CurrencyCode = metadata.isoCurrencyCode
			};
			
			return iapMetadata;
		}

		public IAPListener GetListener()
		{
			return Listener;
		}

		#endregion

		#region IAPModuleAbst implementation

		/// <summary>
		/// UnityIAPの初期化処理を行ってください。
		/// </summary>
		public void OnInitialize()
		{
			if(string.IsNullOrEmpty(AppConfig.Instance.UnityIAP.CallbackClassName))
			{
			}
			else
			{
				// Type.GetType resolves the configured class name. An instance that is not a
				// UnityIAPCallback is ignored, leaving callback null.
				object cb = Activator.CreateInstance(Type.GetType(AppConfig.Instance.UnityIAP.CallbackClassName));
				
				if(cb is UnityIAPCallback)
				{
					callback = (UnityIAPCallback)cb;
				}
				else
				{
				}
			}

			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach(var productConfig in AppConfig.Instance.UnityIAP.Products)
			{
				// Product types missing from productTypeDict make this lookup throw
				// KeyNotFoundException.
				ProductType type = toUnityIapProductType(productConfig.ProductType);

				builder.AddProduct(productConfig.ProductId, type);
			}

			UnityPurchasing.Initialize(this, builder);
		}

		public void OnPause()
		{
		}

		public void OnResume()
		{
		}

		public void OnQuit()
		{
		}

		#endregion


		#region IStoreListener implementation

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			this.controller = controller;
			this.extensions = extensions;

			Listener.InvokeInitialized();
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Listener.InvokeFailedToInitialize(error.ToString());
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			IAPProduct product = IAPProductIdConverter.ToIAPProduct(e.purchasedProduct.definition.id);

			if(!validationReceipt(e))
			{
				// レシートの検証が失敗した場合は失敗を通知する
				invokePurchasedListener(product, IAPResult.Failed);
				// Invalid receipts are reported as Failed but the transaction is still marked
				// Complete.
				return PurchaseProcessingResult.Complete;
			}

			bool shouldProductBeConsumed = false;

			if(callback == null)
			{

			}
			else
			{
				shouldProductBeConsumed = callback.OnPurchasedProcess(product, e);
			}

			IAPResult result = shouldProductBeConsumed ? IAPResult.Success : IAPResult.Failed;

			invokePurchasedListener(product, result);

			// Pending leaves the transaction open with the store, so Unity IAP can deliver it
			// again to ProcessPurchase later.
			return shouldProductBeConsumed ? PurchaseProcessingResult.Complete : PurchaseProcessingResult.Pending;
		}

		/// <summary>
		/// 決済失敗
		/// </summary>
		public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
		{
			Debug.Log("IAP Purchase failed : " + p);

			Debug.Log("Transaction ID : " + i.transactionID);

			IAPProduct product = IAPProductIdConverter.ToIAPProduct(i.definition.id);
			// User cancellation maps to Canceled; every other failure reason maps to Failed.
			IAPResult result = p == PurchaseFailureReason.UserCancelled ? IAPResult.Canceled : IAPResult.Failed;

			invokePurchasedListener(product, result);
		}

		#endregion

		/// <summary>
		/// 購入リスナーにリザルトを通知する
		/// </summary>
		private void invokePurchasedListener(IAPProduct product, IAPResult result)
		{
			if(onPurchasedCallback != null)
			{
				onPurchasedCallback(product, result);
				// Cleared after one use so a later purchase event cannot reach an earlier caller.
				// Listener, by contrast, is notified every time.
				onPurchasedCallback = null;
			}

			Listener.InvokePurchased(product, result);
		}

		/// <summary>
		/// レシートの検証処理
		/// </summary>
		private bool validationReceipt(PurchaseEventArgs e)
		{
			var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

			try
			{
				// On Google Play, result has a single product ID.
				// On Apple stores, receipts contain multiple products.
				var result = validator.Validate(e.purchasedProduct.receipt);
				foreach(IPurchaseReceipt productReceipt in result)
				{
				}

				// Returns true whenever Validate does not throw; the contents of the parsed
				// receipts are not checked.
				return true;
			}
			catch (IAPSecurityException)
			{
				// If the purchase is deemed invalid, the validator throws an IAPSecurityException.
			}

			return false;
		}

		#region Internal Methods

		/// <summary>
		/// Only Consumable and NonConsumable are mapped.
		/// </summary>
		static Dictionary<IAPProductType, ProductType> productTypeDict = new Dictionary<IAPProductType, ProductType>()
		{
			{ IAPProductType.Consumable, ProductType.Consumable },
			{ IAPProductType.NonConsumable, ProductType.NonConsumable }
		};

		static ProductType toUnityIapProductType(IAPProductType productType)
		{
			return productTypeDict[productType];
		}

		#endregion

		#region Debug

		/// <summary>
		/// Registers only the non-consumable products, as Consumable, with a separate listener
		/// whose ProcessPurchase completes every delivered transaction.
		/// </summary>
		public void Debug_ConsumeAllProducts()
		{
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach(var productConfig in AppConfig.Instance.UnityIAP.Products)
			{
				ProductType type = toUnityIapProductType(productConfig.ProductType);

				if(type == ProductType.NonConsumable)
				{
					builder.AddProduct(productConfig.ProductId, ProductType.Consumable);
				}
			}

			UnityPurchasing.Initialize(new DebugStoreListener(), builder);
		}
		#endregion

		#region Private Class

		/// <summary>
		/// Ignores every callback except ProcessPurchase, which always returns Complete.
		/// </summary>
		private class DebugStoreListener : IStoreListener
		{
			#region IStoreListener implementation

			public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
			{
			}

			public void OnInitializeFailed(InitializationFailureReason error)
			{
			}

			public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
			{
			}

			public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
			{
				return PurchaseProcessingResult.Complete;
			}

			#endregion
		}
		#endregion
	}
}
