public class IslandNames
{
    public string[] Names;
}
