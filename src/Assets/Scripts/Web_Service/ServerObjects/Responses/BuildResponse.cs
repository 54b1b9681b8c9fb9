/// <summary>
/// Build reply from the server that adds the cash spent as a long.
/// </summary>
public class BuildResponse : BaseServerResponse
{
    public long CashSpent;

    public BuildResponse() { }
}
