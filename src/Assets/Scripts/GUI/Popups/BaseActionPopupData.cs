/*
 * Plain data describing a queued action popup: its queue type, completion callback, target player,
 * cash amount, delay before showing, and auto-hide timeout, which defaults to four seconds.
 */
using System;

public class BaseActionPopupData
{
    private const float AUTO_HIDE_DEFAULT_TIMEOUT = 4;

    public ActionQueueType Type;
    public Action CallbackAction;
    public SimplePlayer Player;
    public long CashAmount;
    public float DelayTime;
    public float AutoHideTimeout;

    /// <summary>
    /// Only the type and callback are required.
    /// </summary>
    public BaseActionPopupData(ActionQueueType type, Action callbackAction, 
        SimplePlayer targetPlayer = null, long cashAmount = 0, float delayTime = 0, float autoHideTimeout = AUTO_HIDE_DEFAULT_TIMEOUT)
    {
        Type = type;
        CallbackAction = callbackAction;
        Player = targetPlayer;
        CashAmount = cashAmount;
        DelayTime = delayTime;
        AutoHideTimeout = autoHideTimeout;
    }
}
