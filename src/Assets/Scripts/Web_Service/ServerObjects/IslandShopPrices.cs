namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class IslandShopPrices
    {
        public long[] BasePrices;
        public float[] PriceSteps;
    }
}
