public class StealNewsData
{
    public long StolenAmount;
}
