/*
 * Creates and starts a PowerupContext bound to this view during Awake.
 */
using PirateKings.Framework;
using strange.extensions.context.impl;

public class PowerupContextView : ContextView
{
    private void Awake()
    {
        context = new PowerupContext(this);
        context.Start();
    }
}
