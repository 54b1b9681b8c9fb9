namespace MideRel.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToStringNullOk(this object value)
        {
            return value == null ? "null" : value.ToString();
        }

        public static bool IsAlive(this UnityEngine.Object value)
        {
            return value != null;
        }
    }
}
