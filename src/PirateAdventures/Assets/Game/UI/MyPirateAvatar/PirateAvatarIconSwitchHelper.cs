/*
 * Replaces a three-object pirate picture (bucket, figure and gold pile) with a single sprite
 * renderer that shows the player's current avatar. Start hides the three objects and shows the
 * renderer. OnEnable runs before Start on first activation and again on every re-enable; it
 * requests the current avatar's icon data asynchronously and sets the bucket sprite when the
 * callback fires.
 */
using PirateKings.Game.MyPirateAvatar.DataTypes;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.VisualBehaviours
{
    public class PirateAvatarIconSwitchHelper : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer _myPirateAvatarRenderer;
        [SerializeField]
        private GameObject _bucket;
        [SerializeField]
        private GameObject _pirateFigure;
        [SerializeField]
        private GameObject _goldPile;

        private void Start()
        {
            this.DisableOldPirateAvatar();
            this.EnableNewPirateAvatar();
        }

        private void OnEnable()
        {
            this.DisplayCurrentPirateAvatar();
        }

        private void DisplayCurrentPirateAvatar()
        {
            // Reads the current avatar's id, then fetches the avatar by that id from the same
            // inventory, so the sprite comes from the inventory's entry.
            var currentAvatarId = MideRel.JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;
            var currentAvatar = MideRel.JellyServiceLocator.PirateAvatarsInventory[currentAvatarId];

            // The callback ignores callResult and assigns the sprite whenever it runs; the second
            // argument is passed as null.
            currentAvatar.GetIconsVisualDataAsync(
                (callResult, icons) =>
                {
                    this._myPirateAvatarRenderer.sprite = icons.PirateInBucketSprite;
                },
                null
                );
        }

        private void DisableOldPirateAvatar()
        {
            this._bucket.SetActive(false);
            this._pirateFigure.SetActive(false);
            this._goldPile.SetActive(false);
        }

        private void EnableNewPirateAvatar()
        {
            // Both the renderer component and its GameObject are switched on, since either one
            // being off keeps the sprite from drawing.
            this._myPirateAvatarRenderer.enabled = true;
            this._myPirateAvatarRenderer.gameObject.SetActive(true);
        }

        private void EnableOldPirateAvatar()
        {
            this._bucket.SetActive(true);
            this._pirateFigure.SetActive(true);
            this._goldPile.SetActive(true);
        }

        private void DisableNewPirateAvatar()
        {
            this._myPirateAvatarRenderer.enabled = false;
            this._myPirateAvatarRenderer.gameObject.SetActive(false);
        }
    }
}
