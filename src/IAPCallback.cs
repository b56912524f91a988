/*
 * Handles a completed purchase: remove_ads makes MyAdManager remove all ads, and other products do
 * nothing. Returns true unless that handling throws, in which case it returns false.
 */
using Belravio;
using UnityEngine.Purchasing;

public class IAPCallback : UnityIAPCallback
{
    public bool OnPurchasedProcess(IAPProduct product, PurchaseEventArgs e)
    {
        try
        {
            switch (product)
            {
                case IAPProduct.remove_ads:
                    {
                        MyAdManager.Instance.RemoveAllAds();
                    }
                    break;
            }

            return true;
        }
        catch
        {
            return false;
        }
    }
}
