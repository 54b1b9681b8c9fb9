public class AttackNewsData
{
    public AttackResult Result;
    public IslandItemType AttackedItem;
}
