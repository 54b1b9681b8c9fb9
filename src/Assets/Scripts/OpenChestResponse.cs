public class OpenChestResponse : BaseServerResponse
{
    public long WonAmount;
}
