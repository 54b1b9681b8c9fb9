/*
 * Presents one wedge of the regular wheel: its icon, label text, double-hit powerup marker and
 * skin. Awake caches the Animator that RequireComponent guarantees. PlayCashWheelEndAnimation runs
 * a coroutine that hides the icon after one second, so the GameObject must be active when it is
 * called and stay active for that delay.
 */
using System;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Views
{
    [RequireComponent(typeof(Animator))]
    public class WheelSegmentView : View
    {
        public event Action ExchangeAnimationEnded;

        [SerializeField]
        private MeshRenderer _segmentMeshRenderer;

        [SerializeField]
        private Image _activeIconImage;

        [SerializeField]
        private TextMeshProUGUI _labelText;

        [SerializeField]
        private GameObject _doubleHitPowerupIcon;

        private Animator _segmentAnimator;
        private string _specialEconomyText;

        protected override void Awake()
        {
            _segmentAnimator = GetComponent<Animator>();
        }

        public void PlayExchangeAnimation(Sprite targetSprite, string specialEconomyText)
        {
             _specialEconomyText = specialEconomyText;
        }

        /// <summary>
        /// Activates the icon each time, undoing SetNoIcon, and makes it a vertically filled image
        /// whose fill amount crops it vertically.
        /// </summary>
        public void SetIcon(Sprite iconSprite)
        {
            _activeIconImage.gameObject.SetActive(true);
            _activeIconImage.sprite = iconSprite;
            _activeIconImage.fillMethod = Image.FillMethod.Vertical;
            _activeIconImage.type = Image.Type.Filled;
        }

        public void SetDoubleHitPowerupIcon(bool isVisible)
        {
            _doubleHitPowerupIcon.SetActive(isVisible);
        }

        public void SetNoIcon()
        {
            _activeIconImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Writes the same label that SetNumericText writes.
        /// </summary>
        public void SetAlphabeticText(string text)
        {
            _labelText.text = text;
        }

        public void SetNumericText(string text)
        {
            _labelText.text = text;
        }

        /// <summary>
        /// Reading material gives this renderer its own instance, so only this wedge's texture
        /// changes.
        /// </summary>
        public void SetSkin(Texture skinTexture)
        {
            _segmentMeshRenderer.material.mainTexture = skinTexture;
        }

        /// <summary>
        /// Assigns the material asset itself rather than a per-renderer copy.
        /// </summary>
        public void SetSkin(Material skinMaterial)
        {
            _segmentMeshRenderer.sharedMaterial = skinMaterial;
        }

        public void PlayCashWheelEndAnimation()
        {
            StartCoroutine(InternalPlayCashWheelEndAnimation());
        }

        private System.Collections.IEnumerator InternalPlayCashWheelEndAnimation()
        {
            // Waits one second of scaled game time before hiding the icon.
            yield return new WaitForSeconds(1f);
            SetNoIcon();
        }

        public MeshRenderer SegmentMeshRenderer
        {
            get
            {
                return _segmentMeshRenderer;
            }
        }
    }
}
