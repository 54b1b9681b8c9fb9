/*
 * StrangeIoC signal dispatched with one VideoBonusClaimResponse argument.
 */
using strange.extensions.signal.impl;

public class IncentiveRewardRecivedSignal : Signal<VideoBonusClaimResponse>
{
}
