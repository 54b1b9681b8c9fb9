using Assets.Scripts.Web_Service.ServerObjects.Responses;

public class GetStatisticsResponse : BaseServerResponse
{
    public Statistics Statistics;
}
