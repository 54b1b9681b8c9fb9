namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public enum LeaderBoardType
    {
        Global,
        Friends,
        None
    }
}
