/*
 * Shows one promotional gold bundle from the shop stash data and requests its purchase by product
 * id when its button is pressed. InitData stores the entity and fills the labels, picking a bundle
 * image from the point count. The discount and hot-sale blocks are switched on by the entity's
 * flags.
 */
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.UI;
using System;

public class ShopPromotionItem : MonoBehaviour
{
	public UILabel labelPrice;
	public UILabel labelName;
	public UILabel labelPoints;
	public UISprite spriteCurrencyImage;
	public UISprite spritePointImage;
	public UISprite spriteItemImage;
	public UILabel labelNewPrice;
	public UILabel labelDiscountRate;
	public UILabel labelProductTypeText;

	public GameObject ObjectDiscount;
	public GameObject ObjectHotsale;
	public GameObject ObjectNewPrice;

	private ShopPromotionEntity Data;


	private void Awake()
	{
		// An empty entity is set here so the button can be clicked before InitData without a null
		// Data.
		Data = new ShopPromotionEntity();
	}

	private void Start()
	{
		spriteCurrencyImage.gameObject.SetActive(false);
	}

	public void ButtonGetClick()
	{
		NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.Sop.MSG_REQUEST_BUY_POINTS", Data.pc_id);
	}

	public void InitData(ShopPromotionEntity pShopPromotionEntity)
	{
		Data = pShopPromotionEntity;
		UpdateUI();
	}

	private string GetDollarString()
	{
		return SopGameProperty.Instance.CurrencyString;
	}

	/// <summary>
	/// Picks the image tier from the point count, e.g. "1500" gives tier 3; empty text gives tier
	/// 1, and non-numeric text makes Convert.ToInt32 throw.
	/// </summary>
	private string GetImageByPoints(string pPoints)
	{
		string Prefix = "shop_stash_gold";
		int Postfix = 1;

		if(string.IsNullOrEmpty(pPoints))
		{
			return Prefix + Postfix.ToString();
		}

		int Points = Convert.ToInt32(pPoints);

		if (Points >= 600)
		{
			Postfix = 2;
		}
		if(Points >= 1200)
		{
			Postfix = 3;
		}
		if(Points >= 2400)
		{
			Postfix = 4;
		}
		if(Points >= 6000)
		{
			Postfix = 5;
		}
		if(Points >= 12000)
		{
			Postfix = 6;
		}

		return Prefix +  Postfix.ToString();
	}

	private void UpdateUI()
	{
		labelName.text = "Buy Gold";
		labelPoints.text = Data.pc_point;

		labelPrice.text = GetDollarString() + " " + Data.pcc_price_usd;
		spriteItemImage.spriteName = GetImageByPoints(Data.pc_point);
		spriteItemImage.MakePixelPerfect();

		// The discount and hot-sale objects are only switched on here, never off.
		if (Data.isDisccount)
		{
			ObjectNewPrice.SetActive(true);
			labelNewPrice.text = Data.new_points;

			ObjectDiscount.SetActive(true);
			labelDiscountRate.text = Data.discount_rate;
		}

		if (Data.flagType == ShopFlagType.HotSale || Data.flagType == ShopFlagType.NewProduct)
		{
			ObjectHotsale.SetActive(true);
			labelProductTypeText.text = Data.promotionText;
		}


	}
}
