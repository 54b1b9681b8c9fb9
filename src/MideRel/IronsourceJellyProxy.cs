namespace MideRel
{
    public static class IronsourceJellyProxy
    {
        private const string APP_KEY = "YOUR_IRONSOURCE_APP_KEY";

        public static void InitializePlugin()
        {
            IronSource.Agent.init(APP_KEY);
        }

        public static void ShowVideo()
        {
            IronSource.Agent.showRewardedVideo();
        }

        public static void ShowOfferWall()
        {
            IronSource.Agent.showOfferwall();
        }

        public static void ReportAppPause(bool didPause)
        {
            IronSource.Agent.onApplicationPause(didPause);
        }
    }
}
