// Stand-in for the maker's SDK purchase layer: IAPManager, the IAPModule interface that UnityIAPModule
// implements, IAPListener, IAPMetadata, IAPResult, IAPProductType, UnityIAPCallback, and IAPProductIdConverter
// mapping IAPProduct to store product ids through AppConfig's products.
using System;
using System.Linq;
using UnityEngine.Purchasing;

namespace Belravio
{
	public enum IAPResult { Success, Failed, Canceled }
	public enum IAPProductType { Consumable, NonConsumable, Subscription }

	public interface IAPModule
	{
		void Purchase(IAPProduct product, Action<IAPProduct, IAPResult> callback = null);
		void Restore(Action<bool> callback = null);
		IAPMetadata GetMetadata(IAPProduct product);
		IAPListener GetListener();
		void OnInitialize();
	}

	public static class IAPManager
	{
		public static IAPModule Instance { get; private set; }

		public static void Initialize<T>() where T : IAPModule, new()
		{
			Instance = new T();
			Instance.OnInitialize();
		}
	}

	public interface UnityIAPCallback
	{
		bool OnPurchasedProcess(IAPProduct product, PurchaseEventArgs e);
	}

	public class IAPMetadata
	{
		public decimal LocalizedPrice;
		public string LocalizedPriceString;
		public string LocalizedTitle;
		public string LocalizedDescription;
		public string CurrencyCode;
	}

	public class IAPListener
	{
		public event Action Initialized;
		public event Action<string> FailedToInitialize;
		public event Action<IAPProduct, IAPResult> Purchased;

		public void InvokeInitialized() { Initialized?.Invoke(); }
		public void InvokeFailedToInitialize(string error) { FailedToInitialize?.Invoke(error); }
		public void InvokePurchased(IAPProduct product, IAPResult result) { Purchased?.Invoke(product, result); }
	}

	public static class IAPProductIdConverter
	{
		public static string ToProductIdString(IAPProduct product)
		{
			return AppConfig.Instance.UnityIAP.Products.First(p => p.Name == product.ToString()).ProductId;
		}

		public static IAPProduct ToIAPProduct(string productId)
		{
			return Enum.Parse<IAPProduct>(AppConfig.Instance.UnityIAP.Products.First(p => p.ProductId == productId).Name);
		}
	}
}
