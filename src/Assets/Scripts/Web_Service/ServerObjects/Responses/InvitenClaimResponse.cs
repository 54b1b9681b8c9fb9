/*
 * Response carrying a Statistics object on top of BaseServerResponse.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;

using JetBrains.Annotations;
using Newtonsoft.Json;
public class GetStatisticsResponse : BaseServerResponse
{
    public Statistics Statistics;
}
