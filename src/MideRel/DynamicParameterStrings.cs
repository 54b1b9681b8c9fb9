namespace MideRel
{
    public static class DynamicParameterStrings
    {
        public const string DECAL_BUNDLE_NAME = "decal_bundle_name";
        public const string DECAL_BUNDLE_VERSION = "decal_bundle_version";
        public const string SQS_TRACKING_URL = "sqs_tracking_url";
        public const string IS_MIXPANEL_ENABLED = "is_mixpanel_enabled";
        public const string OFFERS_MIN_SPINS_AMOUNT = "offers_min_spins_amount";
        public const string IS_COMPLETED_ISLANDS_ENABLED = "is_completed_islands_enabled";
        public const string MARK_ALL_FRIENDS_ON_POPUP_OPEN = "mark_all_friends_on_popup_open";
        public const string MARK_ALL_FRIENDS_AFTER_INVITE = "mark_all_friends_after_invite";
    }
}
