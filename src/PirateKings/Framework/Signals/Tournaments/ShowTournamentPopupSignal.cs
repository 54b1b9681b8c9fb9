using PirateKings.Framework.DataTypes.Tournaments;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Tournaments
{
    public class ShowTournamentPopupSignal : Signal<TournamentPopupTrigger, bool> { }
}
