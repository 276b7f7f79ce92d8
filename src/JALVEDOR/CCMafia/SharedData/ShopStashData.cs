/*
 * Collects shop promotion entries in insertion order for the stash screen.
 */
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.SharedData
{
	public class ShopStashData
	{
		public const string SHOP_STASH_DATA_ID = "JALVEDOR.SharedData.ShopStashData";

        List<ShopPromotionEntity> ShopPromotionItemList;

        public ShopStashData()
        {
            ShopPromotionItemList = new List<ShopPromotionEntity>();
		}

		public void Clear()
		{
			ShopPromotionItemList.Clear();
		}

		public int GetCount()
		{
			return ShopPromotionItemList.Count;
		}

		public List<ShopPromotionEntity> GetList()
		{
			// Returns the live list, not a copy.
			return ShopPromotionItemList;
		}

		public void AddShopData(ShopPromotionEntity pShopPromotionEntity)
        {
            // Duplicates are allowed; nothing is checked.
            ShopPromotionItemList.Add(pShopPromotionEntity);
		}
	}
}
