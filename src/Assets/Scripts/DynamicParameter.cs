public class DynamicParameter
{
    public string Name;
    public string Value;
}
