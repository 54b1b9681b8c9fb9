public class CashKingDuple
{
    public string Type;
    public long Amount;

    public override string ToString()
    {
        return string.Format("{0} = {1}", Type, Amount);
    }
}
