public class IslandData
{
    public ItemPosition[] Buildings;
    public ItemPosition[] Animals;
    public ItemPosition[] Natures;
    public ItemPosition[] Ships;
    public ItemPosition[] Artifacts;
}
