namespace PirateKings.Framework
{
    public static class MathUtil
    {
        public static float GetPricePreDiscount(float postDiscountPrice, float discount)
        {
            return postDiscountPrice / (1f - discount);
        }
    }
}
