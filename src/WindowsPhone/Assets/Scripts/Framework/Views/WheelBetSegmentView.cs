/*
 * Presents one wedge of the bet wheel. It handles icons, labels, normal and gold cash amounts,
 * particle effects, and animator triggers for the multiplier badge and cash shield icon. It also
 * has a gold mode that swaps mesh, material and label together. Awake caches the Animator and
 * MeshFilter, which the trigger methods and SetGoldenWedge need. SetSkin with a material also
 * becomes the material SetGoldenWedge restores when leaving gold, so the order of those calls
 * matters.
 */
using System;

using PirateKings.Assets.Scripts.Framework.Helpers.CashDisplay;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using strange.extensions.mediation.impl;

namespace PirateKings.Framework.Views
{
    [RequireComponent(typeof(Animator))]
    public class WheelBetSegmentView : View
    {
        public event Action MultiplierAnimationEnded;

        private const string DISPLAY_MULTIPLIER_BADGE_TRIGGER = "Display_multiplier_badge";
        private const string HIDE_MULTIPLIER_BADGE_TRIGGER = "Hide_multiplier_badge";
        private const string PLAY_CASH_SHIELD_ICON_TRIGGER = "Display_cash_shield_icon";
        private const string HIDE_CASH_SHIELD_ICON_TRIGGER = "Hide_cash_shield_icon";
        private const string SHADER_GOLD_MODE_TRIGGER_NAME = "_Is_InGold_Mode";

        [SerializeField]
        private MeshRenderer _segmentMeshRenderer;

        [SerializeField]
        private Image _mainIconImage;

        [SerializeField]
        private Image _cashShieldImage;

        [SerializeField]
        private Image _multiplierIconImage;

        [SerializeField]
        private TextMeshProUGUI _labelText;
        [SerializeField]
        private TextMeshProUGUI _goldenLabelText;
        [SerializeField]
        private TextMeshProUGUI _multiplierText;

        [SerializeField]
        private ParticleSystem _multiplierPS;

        [SerializeField]
        private ParticleSystem _shieldIconPS;

        [SerializeField]
        private ParticleSystem _labelTextPS;

        [SerializeField]
        private ParticleSystem _labelTextReversedPS;

        [SerializeField]
        private Mesh _goldenWedgeMesh;

        [SerializeField]
        private Mesh _standardWedgeMesh;

        [SerializeField]
        private Material _goldenWedgeMaterial;

        [SerializeField]
        private Material _standardMaterial;

        [SerializeField]
        private CashDisplayer _cashDisplayer;

        [SerializeField]
        private CashDisplayer _goldCashDisplayer;

        private Animator _segmentAnimator;
        private MeshFilter _meshFilter;
        /// <summary>
        /// The Animator is ensured by RequireComponent but the MeshFilter is not, so SetGoldenWedge
        /// depends on one being present on the same object.
        /// </summary>
        protected override void Awake()
        {
            _segmentAnimator = GetComponent<Animator>();
            _meshFilter = GetComponent<MeshFilter>();
        }

        /// <summary>
        /// Turning the Animator off halts its clip-driven changes on this wedge until it is turned
        /// back on.
        /// </summary>
        public void SetAnimatorActive(bool setActive)
        {
            _segmentAnimator.enabled = setActive;
        }

        /// <summary>
        /// Activates the icon each time, undoing HideSegementMainIcon, and makes it a vertically
        /// filled image so its fill amount crops it vertically.
        /// </summary>
        public void SetIcon(Sprite iconSprite)
        {
            _mainIconImage.gameObject.SetActive(true);
            _mainIconImage.sprite = iconSprite;
            _mainIconImage.fillMethod = Image.FillMethod.Vertical;
            _mainIconImage.type = Image.Type.Filled;
        }

        public void HideSegementMainIcon()
        {
            _mainIconImage.gameObject.SetActive(false);
        }

        public void ShowMultiplierBadgeIcon()
        {
            _multiplierIconImage.gameObject.SetActive(true);
        }

        public void ShowCashShieldIcon()
        {
            _cashShieldImage.gameObject.SetActive(true);
        }

        public void HideCashShieldIcon()
        {
            _cashShieldImage.gameObject.SetActive(false);
        }

        public void HideMutiplierBadgeIcon()
        {
            _multiplierIconImage.gameObject.SetActive(false);
        }

        public void SetLabelText(string text)
        {
            _labelText.text = text;
        }

        public void SetGoldenLabelText(string text)
        {
            _goldenLabelText.text = text;
        }

        public void SetActiveGoldenLabel(bool active)
        {
            _goldenLabelText.gameObject.SetActive(active);
        }

        public void SetActiveLabel(bool active)
        {
            _labelText.gameObject.SetActive(active);
        }

        public void SetMultiplierBadgeText(string text)
        {
            _multiplierText.text = text;
        }

        /// <summary>
        /// Reading material gives this renderer its own material instance, so the texture change
        /// affects only this wedge.
        /// </summary>
        public void SetSkin(Texture skinTexture)
        {
            _segmentMeshRenderer.material.mainTexture = skinTexture;
        }

        /// <summary>
        /// The material is also stored as the standard one, so a later SetGoldenWedge(false)
        /// returns to this skin instead of the inspector default.
        /// </summary>
        public void SetSkin(Material skinMaterial)
        {
            _segmentMeshRenderer.sharedMaterial = skinMaterial;
            _standardMaterial = skinMaterial;
        }

        /// <summary>
        /// Sets the shader's gold flag on this renderer's own material instance; this is separate
        /// from SetGoldenWedge, and a later shared-material swap replaces the instance that carries
        /// the flag.
        /// </summary>
        public void ApplyGoldenWedgeMaterial()
        {
            _segmentMeshRenderer.material.SetFloat(SHADER_GOLD_MODE_TRIGGER_NAME, 1f);
        }

        public void ApplyStandardWedgeMaterial()
        {
            _segmentMeshRenderer.material.SetFloat(SHADER_GOLD_MODE_TRIGGER_NAME, 0);
        }

        public void PlayBadgeEffect()
        {
            _segmentAnimator.SetTrigger(DISPLAY_MULTIPLIER_BADGE_TRIGGER);
        }

        public void TurnOffBadgeEffect()
        {
            _segmentAnimator.SetTrigger(HIDE_MULTIPLIER_BADGE_TRIGGER);
        }

        public void PlayShieldIconEffect()
        {
            _segmentAnimator.SetTrigger(PLAY_CASH_SHIELD_ICON_TRIGGER);
        }

        public void HideShieldIconEffect()
        {
            _segmentAnimator.SetTrigger(HIDE_CASH_SHIELD_ICON_TRIGGER);
        }

        /// <summary>
        /// Both label particle systems are stopped first so a new effect never overlaps one playing
        /// in the other direction; false plays the reversed system only when it is assigned.
        /// </summary>
        public void PlayLabelEffect(bool playForward)
        {
            _labelTextPS.Stop();
            _labelTextReversedPS.Stop();

            if (playForward)
            {
                _labelTextPS.Play();
            }
            else if(_labelTextReversedPS)
            {
                _labelTextReversedPS.Play();
            }
        }

        /// <summary>
        /// Mesh, material and golden label switch together so they stay consistent; false restores
        /// the standard mesh and _standardMaterial and hides the golden label.
        /// </summary>
        public void SetGoldenWedge(bool isGolden)
        {
            _meshFilter.mesh = isGolden ? _goldenWedgeMesh : _standardWedgeMesh;
            _segmentMeshRenderer.sharedMaterial = isGolden ? _goldenWedgeMaterial : _standardMaterial;
            _goldenLabelText.gameObject.SetActive(isGolden);
        }

        public MeshRenderer SegmentMeshRenderer
        {
            get
            {
                return _segmentMeshRenderer;
            }
        }

        /// <summary>
        /// Normal and gold amounts go to separate displayers, so each must be set for the mode
        /// being shown.
        /// </summary>
        public void SetCash(long cash)
        {
            _cashDisplayer.DisplayCash(cash);
        }

        public void SetGoldCash(long cash)
        {
            _goldCashDisplayer.DisplayCash(cash);
        }

        /// <summary>
        /// Stops the four particle systems this view holds; animator triggers that were already set
        /// are left as they are.
        /// </summary>
        public void StopAllParticels()
        {
            _labelTextPS.Stop();
            _labelTextReversedPS.Stop();
            _multiplierPS.Stop();
            _shieldIconPS.Stop();
        }
    }
}
