public class MapIsland
{
    public enum MapIslandType
    {
        Completed,
        Uncompleted,
        ComingSoon
    }

    public string Name { get; private set; }

    public MapIslandType Type { get; private set; }

    public int Level { get; private set; }

    public MapIsland(string name, MapIslandType type, int level)
    {
        Name = name;
        Type = type;
        Level = level;
    }
}
