/*
 * Loads tournament visuals from a named, versioned bundle and returns an RSG promise; VisualData
 * exposes the result and ClearData resets it.
 */
using PirateKings.Framework.DataTypes;
using RSG;

namespace PirateKings.Game.Tournaments
{
    public interface ITournamentBundleLoader
    {
        void ClearData();

        TournamentVisualData VisualData { get; }
        IPromise<TournamentVisualData> LoadTournamentAssets(string bundleName, int bundleVersion);
    }
}
