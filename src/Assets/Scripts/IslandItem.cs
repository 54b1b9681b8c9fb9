public class IslandItem
{
    public int Level;
    public bool IsDamaged;

    public IslandItem() { }

    public IslandItem(bool isDamaged, int level)
    {
        IsDamaged = isDamaged;
        Level = level;
    }

    public override string ToString()
    {
        return string.Format("Level = {0}, IsDamaged = {1}", Level, IsDamaged);
    }
}
