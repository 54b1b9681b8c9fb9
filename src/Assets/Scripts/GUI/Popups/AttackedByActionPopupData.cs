/// <summary>
/// Wraps attack news for an AttackedBy popup about the given player, with no callback, cash or
/// delay.
/// </summary>
public class AttackedByActionPopupData : BaseActionPopupData
{
    public AttackNewsData AttackNewsData;

    public AttackedByActionPopupData(AttackNewsData attackNewsData, SimplePlayer player) : base(ActionQueueType.AttackedBy, null, player, 0L, 0f)
    {
        AttackNewsData = attackNewsData;
    }
}
