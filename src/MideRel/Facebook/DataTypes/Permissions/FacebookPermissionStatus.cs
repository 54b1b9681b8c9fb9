namespace MideRel.Facebook.DataTypes.Permissions
{
    public enum FacebookPermissionStatus
    {
        granted,
        declined
    }
}
