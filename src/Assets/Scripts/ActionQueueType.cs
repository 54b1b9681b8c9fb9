public enum ActionQueueType
{
    Attack,
    AttackedBy,
    Steal,
    StolenBy,
    RvSteal,
    FriendRequest
}
