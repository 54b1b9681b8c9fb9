namespace MideRel.Facebook.DataTypes.Permissions
{
    public enum FacebookPermissionName
    {
        public_profile,
        email,
        user_friends,
        publish_actions
    }
}
