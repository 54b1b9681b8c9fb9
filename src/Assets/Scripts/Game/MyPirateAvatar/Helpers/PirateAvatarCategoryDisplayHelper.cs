/*
 * Maps an avatar category to its localized display text through an extension method. A value
 * without a case, such as one added to the enum later or an undefined number, falls back to the
 * enum's ToString, so it shows the raw name or number rather than localized text.
 */
using PirateKings.Assets.Scripts.Utils;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Game.MyPirateAvatar.Helpers
{
    public static class PirateAvatarCategoryDisplayHelper
    {
        public static string ToLocalizedString(this PirateAvatarCategoryType category )
        {      
            switch (category)
            {
                case PirateAvatarCategoryType.Common:
                    return PirateKingStrings.PirateAvatar.Common;
                case PirateAvatarCategoryType.Rare:
                    return PirateKingStrings.PirateAvatar.Rare;
                case PirateAvatarCategoryType.Special:
                    return PirateKingStrings.PirateAvatar.Special;
                case PirateAvatarCategoryType.Legendary:
                    return PirateKingStrings.PirateAvatar.Legendary;
                default:
                    return category.ToString();
            }
        }
    }
}
