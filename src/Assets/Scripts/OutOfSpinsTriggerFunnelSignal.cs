using PirateKings.Input;
using strange.extensions.signal.impl;

public class OutOfSpinsTriggerFunnelSignal : Signal
{
    public int FunnelIndex { get; set; }
    public InputLockObject InputLock { get; set; }
}
