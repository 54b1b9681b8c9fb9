/*
 * Common base of server responses: player state, error code, news, island, spin timer and a cache
 * flag are fields that every derived reply carries. IsValid reduces the error code to one bool
 * that subclasses may tighten, and ToString builds the multi-line log text that subclasses place
 * before their own.
 */
using System.Text;
using MideRel.Extensions;

public class BaseServerResponse
{
    public Player PlayerState;
    public ErrorCodeType ErrorCode;
    public NewsItem[] News;
    public PlayerIsland Island;
    public int NextSpinClaimSeconds;
    public bool DidIncrementCacheIndex;
    public CashKingDuple[] IncentivizedResults;

    public BaseServerResponse() { }

    /// <summary>
    /// True only when ErrorCode is OK; it is virtual so that subclasses such as
    /// FinishIslandResponse can add more checks.
    /// </summary>
    public virtual bool IsValid
    {
        get { return ErrorCode == ErrorCodeType.OK; }
    }

    /// <summary>
    /// Set separately and never compared with ErrorCode here, so a response can be flagged as a
    /// connection failure and still report IsValid.
    /// </summary>
    public virtual bool IsConnectionFailure { get; set; }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendLine("BaseServerResponse:");
        sb.AppendLine("IsValid = " + IsValid);
        sb.AppendLine("PlayerState:\n" + PlayerState);
        sb.AppendLine("ErrorCode = " + ErrorCode);

        if (!News.IsNullOrEmpty())
        {
            sb.AppendLine("News:");

            foreach (NewsItem newsItem in News)
            {
                sb.AppendLine(newsItem.ToStringNullOk());
            }
        }

        sb.AppendLine("Island\n" + Island);
        sb.AppendLine("NextSpinClaimSeconds = " + NextSpinClaimSeconds);
        sb.AppendLine("DidIncrementCacheIndex = " + DidIncrementCacheIndex);

        if (!IncentivizedResults.IsNullOrEmpty())
        {
            sb.AppendLine("IncentivizedResults:");

            foreach (CashKingDuple result in IncentivizedResults)
            {
                sb.AppendLine(result.ToStringNullOk());
            }
        }

        sb.AppendLine("IsConnectionFailure = " + IsConnectionFailure);

        return sb.ToString();
    }
}
