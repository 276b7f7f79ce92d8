/*
 * A plain field holder for one shop offer, with most values kept as strings.
 */
namespace JALVEDOR.CCMafia.SharedData
{
	/// <summary>
	/// A purchasable item offered in the shop.
	/// </summary>
	public class ShopPromotionEntity
	{
		public ShopFlagType flagType;
		public bool isDisccount;
		public string promotionText;
		public string new_points;
		public string discount_rate;
		public string pc_id;
		public string pc_name;
		public string pc_point;
		public int pc_type;
		public int pc_flag;
		public bool pc_selected;
		public string pc_credit_rate;
		public string pcc_price_usd;
		public string pcc_price_cfg;
		public double pc_free_point;
		public string pcc_memo;

		/// <summary>
		/// Sets defaults to Normal, false, 0 or empty string; new_points and discount_rate are not
		/// set here and stay null.
		/// </summary>
		public ShopPromotionEntity()
		{
			isDisccount		= false;
			flagType		= ShopFlagType.Normal;
			promotionText	= string.Empty;
			pc_id			= string.Empty;
			pc_name			= string.Empty;
			pc_point		= string.Empty;
			pc_type			= 0;
			pc_flag			= 0;
			pc_selected		= false;
			pc_credit_rate	= string.Empty;
			pcc_price_usd	= string.Empty;
			pcc_price_cfg	= string.Empty;
			pc_free_point	= 0d;
			pcc_memo		= string.Empty;
		}
	}
}
