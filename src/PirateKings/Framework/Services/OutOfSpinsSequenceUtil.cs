using strange.extensions.command.api;

namespace PirateKings.Framework.Services
{
    public static class OutOfSpinsSequenceUtil
    {
        public static void OutOfSpinsSequenceBuilder(ICommandBinder commandBinder)
        {
            commandBinder.Bind<OutOfSpinsTriggerFunnelSignal>()
                .To<OutOfSpinsPopupCommand>()
                .To<WatchVideoPopupCommand>()
                .To<FacebookConnectPopupCommand>()
                .To<InviteFriendPopupCommand>()
                .To<OutofSpinsFunnelEndCommand>()
                .InSequence();
        }
    }
}
