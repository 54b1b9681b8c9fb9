public enum BetWheelCampaignType
{
    None
}
