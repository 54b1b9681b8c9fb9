public class AttackNewsData
{
    public NewsType Type;
    public AttackResult Result;
    public IslandItemType AttackedItem;
}
