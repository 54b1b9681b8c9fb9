public enum AttackResult
{
    Shield,
    DamagedItem,
    DestroyedItem,
    HitCoinStash
}
