/// <summary>
/// Steal entry for the action queue: it passes the Steal type, callback, player and stolen amount
/// to the base, and records whether the steal was interrupted.
/// </summary>
public class StealActionPopupData : BaseActionPopupData
{
    public bool Interrupted;

    public StealActionPopupData(SimplePlayer player, System.Action callbackAction, long stolenAmount, bool interrupted) : base(ActionQueueType.Steal,
        callbackAction, player, stolenAmount)
    {
        Interrupted = interrupted;
    }
}
