namespace MideRel.Facebook.DataTypes.Permissions
{
    public enum FacebookPermissionPriority
    {
        Optional,
        Critical
    }
}
