using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Tournaments
{
    public class OpenTournamentLeaderboardFromCrmPopupSignal : Signal { }
}
