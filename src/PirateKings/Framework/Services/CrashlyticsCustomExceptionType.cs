namespace PirateKings.Framework.Services
{
    public enum CrashlyticsCustomExceptionType
    {
        Facebook,
        AppsFlyer,
        Marketing,
        TournamentService,
        TournamentPopup,
        TournamentCounterBar,
        TutorialEnd
    }
}
