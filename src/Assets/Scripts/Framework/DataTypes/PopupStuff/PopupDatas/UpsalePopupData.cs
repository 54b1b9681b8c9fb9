/*
 * Popup data that holds an upsale premium item along with the upsale and original shop products,
 * all three set once at construction.
 */
namespace PirateKings.Framework.DataTypes
{
    public class UpsalePopupData : PopupData
    {
        public ShopProduct UpsaleProduct { get; private set; }
        public ShopProduct OriginalProduct { get; private set; }
        public PremiumItem UpsaleItem { get; private set; }

        public UpsalePopupData(PremiumItem upsaleItem, ShopProduct upsaleProduct, ShopProduct originalProduct)
        {
            UpsaleProduct = upsaleProduct;
            OriginalProduct = originalProduct;
            UpsaleItem = upsaleItem;
        }
    }
}
