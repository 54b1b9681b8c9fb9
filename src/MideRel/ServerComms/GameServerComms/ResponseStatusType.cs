namespace MideRel.ServerComms.GameServerComms
{
    public enum ResponseStatusType
    {
        Ok,
        Fail,
        Timeout
    }
}
