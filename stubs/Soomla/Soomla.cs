// Stand-in for the Soomla store (Soomla.Store), a billing service: no app store here, so purchases answer unpaid.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public abstract class VirtualItem
    {
        public string Description { get; private set; }
        public string ItemId { get; private set; }

        protected VirtualItem(string name, string description, string itemId)
        {
            Description = description;
            ItemId = itemId;
        }
    }

    public class PurchaseWithMarket
    {
        public PurchaseWithMarket(string productId, double price)
        {
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId) { }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory
    {
        public VirtualCategory(string name, List<string> goodItemIds)
        {
        }
    }

    /// <summary>
    /// Plain delegate fields, not events, so that a test can raise them (OnMarketPurchase, OnMarketRefund); the stand-in never raises those two.
    /// </summary>
    public static class StoreEvents
    {
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static Action<PurchasableVirtualItem> OnMarketRefund;
        public static Action OnBillingSupported;
        public static Action OnBillingNotSupported;
        public static Action<string> OnUnexpectedErrorInStore;
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
    }

    public static class SoomlaStore
    {
        internal static Dictionary<string, PurchasableVirtualItem> Items = new Dictionary<string, PurchasableVirtualItem>();

        public static void Initialize(IStoreAssets storeAssets)
        {
            Items = new Dictionary<string, PurchasableVirtualItem>();
            foreach (VirtualCurrencyPack pack in storeAssets.GetCurrencyPacks())
            {
                Items[pack.ItemId] = pack;
            }
            foreach (VirtualGood good in storeAssets.GetGoods())
            {
                Items[good.ItemId] = good;
            }
            // This always raises OnBillingNotSupported after loading the items, whereas in Soomla,
            // billing support is reported according to the device's market.
            StoreEvents.OnBillingNotSupported?.Invoke();
        }
    }

    public static class StoreInventory
    {
        public static void BuyItem(string itemId)
        {
            // Every purchase is reported as cancelled at once and nothing is charged, while Soomla
            // starts a market purchase. An unknown id throws KeyNotFoundException from the
            // dictionary here.
            StoreEvents.OnMarketPurchaseCancelled?.Invoke(SoomlaStore.Items[itemId]);
        }
    }
}
