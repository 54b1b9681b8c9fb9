/*
 * Fills a UI container with one selectable icon for each avatar the player owns in the configured
 * category, ordered by each avatar's position within that category. LoadAndDisplayAvatars reads
 * the category from the shared inventory service and sorts it with this class's own Compare. It
 * instantiates icons as children of this RectTransform and records them in a dictionary keyed by
 * avatar id, and AddAvatar appends single icons later. Lookups, selection queries and retries of
 * badly loaded icons all read that dictionary, and Awake must run first because icon creation
 * parents to the cached RectTransform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MideRel;
using MideRel.Extensions;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.VisualBehaviours
{
    [RequireComponent(typeof(RectTransform))]
    public class PirateAvatarCategoryDisplayer : MonoBehaviour, IComparer<PirateAvatar>
    {
        [SerializeField]
        private PirateAvatarCategoryType _pirateAvatarCategory;
        [SerializeField]
        private UnityEngine.Object _pirateAvatarIconPrefab; // must be parseable to PirateAvatarSelectableIcon
        [SerializeField]
        private GameObject _categoryDisplayerRootGameObject;
        /// <summary>
        /// When set, an empty category deactivates the root object, and AddAvatar turns it back on
        /// when the first icon arrives.
        /// </summary>
        [SerializeField]
        private bool _hideIfEmpty;

        private RectTransform _selfRectTransform;
        /// <summary>
        /// Keyed by avatar id, and Dictionary.Add throws ArgumentException on a duplicate id, so
        /// each avatar can be shown only once.
        /// </summary>
        private IDictionary<string, PirateAvatarSelectableIcon> _pirateAvatarIcons =
            new Dictionary<string, PirateAvatarSelectableIcon>();

        private void Awake()
        {
            this._selfRectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Sorts ascending by PositionWithinCategory, so positions 3, 1, 2 become 1, 2, 3.
        /// </summary>
        public int Compare(PirateAvatar a, PirateAvatar b)
        {
            return a.PositionWithinCategory.CompareTo(b.PositionWithinCategory);
        }

        public void LoadAndDisplayAvatars()
        {
            var allCategoryAvatars = this.Inventory[this._pirateAvatarCategory];
            // Only a category with no avatars at all hides the root; a category whose avatars are
            // all unowned stays visible with no icons.
            if (allCategoryAvatars.Count == 0 && this._hideIfEmpty)
            {
                this._categoryDisplayerRootGameObject.SetActive(false);
                return;
            }

            var orderedAvatars = this.ConvertToOrderedAvatarsArray(allCategoryAvatars.Values);
            foreach (var avatar in orderedAvatars)
            {
                // Unowned avatars get no icon, so the icon count can be smaller than the category
                // count.
                if (!avatar.IsPresentInPlayerInventory)
                {
                    continue;
                }

                var icon = this.CreateIconForAvatar(avatar);
                this._pirateAvatarIcons.Add(avatar.Id, icon);
            }
        }

        public void LoadIncorrectlyLoadedIcons()
        {
            foreach (var icon in this._pirateAvatarIcons.Values)
            {
                // Only icons flagged as incorrectly loaded are retried; the rest are left as they
                // are.
                if (icon.WasIncorrectlyLoaded)
                    icon.TryLoadVisualData();
            }
        }

        public void AddAvatar(PirateAvatar avatar)
        {
            // An empty dictionary means the root may have been hidden by the empty-category rule,
            // so it is reactivated before the first icon is added.
            if (this._pirateAvatarIcons.Count <= 0)
            {
                this._categoryDisplayerRootGameObject.SetActive(true);
            }

            var icon = this.CreateIconForAvatar(avatar);
            this._pirateAvatarIcons.Add(avatar.Id, icon);
        }

        private IPirateAvatarsInventory Inventory
        {
            get { return JellyServiceLocator.PirateAvatarsInventory; }
        }

        private PirateAvatar[] ConvertToOrderedAvatarsArray(ICollection<PirateAvatar> avatars)
        {
            var result = avatars.ToArray();
            // Array.Sort is not stable, so avatars that share a position may appear in any order.
            Array.Sort(result, this);

            return result;
        }

        private PirateAvatarSelectableIcon CreateIconForAvatar(PirateAvatar avatar)
        {
            var iconGameObject = (GameObject)Instantiate(this._pirateAvatarIconPrefab, Vector3.zero, Quaternion.identity);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position at the origin.
            iconGameObject.GetComponent<RectTransform>().SetParent(this._selfRectTransform, false);

            var icon = iconGameObject.GetComponent<PirateAvatarSelectableIcon>();
            icon.Initialize(avatar);

            return icon;
        }

        public void ClearAndDestroyAvatars()
        {
        }

        public bool HasAvatar(string avatarId)
        {
            return this._pirateAvatarIcons.ContainsKey(avatarId);
        }

        public PirateAvatarSelectableIcon GetAvatarIconById(string avatarId)
        {
            // Throws KeyNotFoundException for an id without an icon; HasAvatar can check first.
            return this._pirateAvatarIcons[avatarId];
        }

        public PirateAvatarSelectableIcon GetSelectedIcon()
        {
            // Returns the first selected icon in dictionary enumeration order, or null when none
            // is selected.
            foreach (var avatarIcon in this._pirateAvatarIcons.Values)
            {
                if (avatarIcon.IsSelected)
                {
                    return avatarIcon;
                }
            }

            return null;
        }

        public PirateAvatarCategoryType DisplayerCategory { get { return this._pirateAvatarCategory; } }
    }
}
