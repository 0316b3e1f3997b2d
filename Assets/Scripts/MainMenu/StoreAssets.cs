using System.Collections.Generic;
using Soomla.Store;

namespace Assets.Scripts.MainMenu
{
	/// <summary>
	/// This is where you define all the static data of your game.
	/// If it's your first time working with SOOMLA, you probably want to check out 
	/// our quickstart document about how to edit this file:
	/// https://github.com/soomla/unity3d-store/wiki/Unity3d-Quick-Start
	/// </summary>
	public class StoreAssets : IStoreAssets
	{
		/// <summary>
		/// Packs refer to the currency by this id rather than by object, so it must match the id
		/// given to XP_CURRENCY.
		/// </summary>
		public const string XP_CURRENCY_ITEM_ID = "currency_experience_points";

		/// <summary>
		/// Each product id serves as both the pack's item id and its market product id.
		/// </summary>
		public const string XP_25K_PRODUCT_ID = "xp_25k";
		public const string XP_100K_PRODUCT_ID = "xp_100k";

		#region Currencies

		public static VirtualCurrency XP_CURRENCY = new VirtualCurrency(
			"Experience Points",
			string.Empty,
			XP_CURRENCY_ITEM_ID
		);

		#endregion

		#region Currency Packs

		/// <summary>
		/// At 7.0 for 25000 XP this pack costs 0.28 per 1000 XP, while the 100K pack at 10.0 costs
		/// 0.10 per 1000.
		/// </summary>
		public static VirtualCurrencyPack XP_25K_PACK = new VirtualCurrencyPack(
			"25000 XP", // name
			"25000 experience points", // description
			XP_25K_PRODUCT_ID, // item id
			25000, // number of currencies in the pack
			XP_CURRENCY_ITEM_ID, // the currency associated with this pack
			new PurchaseWithMarket(XP_25K_PRODUCT_ID, 7.0));

		public static VirtualCurrencyPack XP_100K_PACK = new VirtualCurrencyPack(
			"100000 XP", // name
			"100000 experience points", // description
			XP_100K_PRODUCT_ID, // item id
			100000, // number of currencies in the pack
			XP_CURRENCY_ITEM_ID, // the currency associated with this pack
			new PurchaseWithMarket(XP_100K_PRODUCT_ID, 10.0));

		#endregion

		#region Categories

		/// <summary>
		/// The item id list is empty, so this category holds no goods.
		/// </summary>
		public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
			"General",
			new List<string>(new string[0])
		);

		#endregion

		public int GetVersion()
		{
			return 5;
		}

		public VirtualCurrency[] GetCurrencies()
		{
			return new VirtualCurrency[] { XP_CURRENCY };
		}

		public VirtualGood[] GetGoods()
		{
			return new VirtualGood[] { };
		}

		public VirtualCurrencyPack[] GetCurrencyPacks()
		{
			return new VirtualCurrencyPack[] { XP_25K_PACK, XP_100K_PACK };
		}

		public VirtualCategory[] GetCategories()
		{
			return new VirtualCategory[] { GENERAL_CATEGORY };
		}
	}
}
