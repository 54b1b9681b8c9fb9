/*
 * Parameterless signal that holds a VideoBonusClaimResponse. The response is set only through
 * Configure and stays null until Configure is called.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.IncentiveReward
{
    public class IncentivePirateAvatarRewardSequenceSignal : Signal
    {
        public VideoBonusClaimResponse SourceServerResponse { get; private set; }

        public void Configure(VideoBonusClaimResponse serverResponse)
        {
            SourceServerResponse = serverResponse;
        }
    }
}
