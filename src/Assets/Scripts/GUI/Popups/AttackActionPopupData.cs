/*
 * Holds an attack's outcome for the action popup queue: the item that was hit, plus destroyed,
 * re-damaged and blocked flags, with zero delay and a four-second auto-hide.
 */
using System;

public class AttackActionPopupData : BaseActionPopupData
{
    public string AttackedItem;
    public bool IsDestroyed;
    public bool IsReDamaged;
    public bool IsBlocked;

    public AttackActionPopupData(Action callbackAction, SimplePlayer targetPlayer, long cashAmount) 
        : base(ActionQueueType.Attack, callbackAction, targetPlayer, cashAmount, 0f, 4f)
    {
        AttackedItem = string.Empty;
    }

}
