namespace PirateKings.AnalyticsSenders
{
    public enum AnalyticsSenderType
    {
        Jdp,
        Sqs
    }
}
