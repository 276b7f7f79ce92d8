/*
 * Shop item flags numbered 0 to 3, with Normal as zero and default.
 */
using JALVEDOR.CCMafia.SharedData;

namespace JALVEDOR.CCMafia.SharedData
{
    public enum ShopFlagType
    {
        Normal = 0,
        Discount = 1,
        HotSale = 2,
        NewProduct = 3,
    }
}
