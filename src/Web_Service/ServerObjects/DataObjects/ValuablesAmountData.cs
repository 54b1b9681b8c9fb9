namespace Web_Service.ServerObjects.DataObjects
{
    public class ValuablesAmountData
    {
        public GiftValuableType Valuable;
        public int Amount;

        public override string ToString()
        {
            return string.Format("{0} x {1}", Valuable, Amount);
        }
    }
}
