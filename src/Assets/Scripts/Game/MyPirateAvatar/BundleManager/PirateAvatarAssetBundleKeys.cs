/*
 * Names the assets and bundles that pirate avatar content is looked up by. The string values are
 * what matter, so changing a value breaks lookup of any asset built under the old name. The icon
 * and flag names belong to the icons-and-flags bundle naming, and the rest to the character's
 * parts atlas, material, prefab and animation controller.
 */
namespace PirateKings.Game.MyPirateAvatar.BundleManager
{
    public static class PirateAvatarAssetBundleKeys
    {
        public const string PIRATE_AVATAR_FLAG_ASSET_SUFIX = "_flag";
        public const string PIRATE_AVATAR_ICON_ASSET_SUFIX = "_icon";
        public const string PIRATE_AVATAR_FLAG_ASSET_NAME = "pirate_avatar_flag";
        public const string PIRATE_AVATAR_FACE_ASSET_NAME = "pirate_avatar_face";
        public const string PIRATE_AVATAR_IN_BUCKET_ASSET_NAME = "pirate_avatar_in_bucket";
        public const string PIRATE_AVATAR_STAND_POSE_ASSET_NAME = "pirate_avatar_stand";
        public const string PIRATE_CHARACTER_PARTS_ATLAS_ASSET_NAME = "pirarte_avatar_parts_atlas";
        public const string PIRATE_CHARACTER_MATERIAL_ASSET_NAME = "pirate_avatar_material";
        public const string PIRATE_CHARACTER_PREFAB_ASSET_NAME = "pirate_avatar_prefab";
        public const string PIRATE_CHARACTER_SPINE_ANIMATION_CONTROLLER_ASSET_NAME = "pirate_avatar_animation_controller";
		public const string PIRATE_AVATARS_ICONS_AND_FLAGS_ASSET_BUNDLE_NAME = "pirate_avatar_icons_and_flags";
        /// <summary>
        /// Unlike the _SUFIX values above, these postfixes carry no leading underscore.
        /// </summary>
        public const string PIRATE_AVATARS_CHARACTER_ASSET_BUNDLE_NAME_POSTFIX = "character";
        public const string PIRATE_AVATARS_ICONS_ASSET_BUNDLE_NAME_POSTFIX = "icons";
    }
}
