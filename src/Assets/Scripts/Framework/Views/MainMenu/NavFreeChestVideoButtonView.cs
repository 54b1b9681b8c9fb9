/*
 * Navigation-bar version of the free chest video button. Visibility is driven by the Show and Hide
 * animator triggers. IsVisable records the last requested state, so repeated calls do not fire a
 * trigger again. The view also sets the sprite, the label and the button's interactable flag, and
 * it relays clicks through ButtonClicked.
 */
using System;
using MideRel.Extensions;
using PirateKings.GUI.MainMenu;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NavFreeChestVideoButtonView : View {

    #region Public Methods
    
    public void ShowButton() {
        // Skips only when the button is marked visible and the image is active. If the image was
        // deactivated, the Show trigger fires again even though IsVisable is already true.
        if (IsVisable && _buttonImage.IsActive()) {
            return;
        }

        IsVisable = true;
        _animator.SetTrigger(SHOW_TRIGGER);
    }

    public void HideButton() {
        // Returns early when the image is inactive, so hiding an inactive button fires no trigger
        // and leaves IsVisable unchanged.
        if (!_buttonImage.IsActive() || !IsVisable) {
            return;
        }
        
        _animator.SetTrigger(HIDE_TRIGGER);
        IsVisable = false;
    }
    
    public void SetButtonImage(Sprite sprite) {
        _buttonImage.sprite = sprite;
    }

    public void SetDefaultButtonImage() {
        SetButtonImage(_defaultButtonImage);
    }
    
    public void ButtonClickedHandler() {
        ButtonClicked.SafeInvoke();
    }

    public void SetInteractable(bool isInteractable) {
        _button.interactable = isInteractable;
    }

    /// <summary>
    /// Null or empty text falls back to the default label.
    /// </summary>
    public void SetButtonText(string text) {
        if (text.IsNullOrEmpty()) {
            SetButtonDefaultText();
            return;
        }
        
        _buttonText.text = text;
    }

    public void SetButtonDefaultText() {
        SetButtonText(PirateKingStrings.Buttons.FreeVideoButton);
    }
    #endregion

    #region Constants

    private const string SHOW_TRIGGER = "Show";
    private const string HIDE_TRIGGER = "Hide";

    #endregion
    
    #region Properties

    public bool IsVisable { get; private set; }

    #endregion
    
    #region Events

    public event Action ButtonClicked;

    #endregion

    #region Editor Members

    [SerializeField] private Image _buttonImage;
    [SerializeField] private Sprite _defaultButtonImage;
    [SerializeField] private Animator _animator;
    [SerializeField] private TextMeshProUGUI _buttonText;
    [SerializeField] private UnityEngine.UI.Button _button;

    #endregion
}
