/*
 * Main-menu button for the free chest video. On Awake it destroys itself on web and desktop
 * builds, or when the login response's wooden-chest flag is off. Otherwise it offers setters for
 * its sprite, label and notification badge, and it relays clicks through ButtonClicked. Unity's
 * Destroy is deferred to the end of the frame, so the object still exists for the rest of the
 * frame in which Awake removed it.
 */
using System;
using MideRel.Extensions;
using PirateKings.GUI.MainMenu;
using PirateKings.Managers.Helpers;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

public class MenuFreeChestVideoButtonView : View {
    
    #region Messages
    
    protected override void Awake() {
        base.Awake();

        // The platform check returns early, so the login-response flag is read only on other
        // platforms.
        if (RuntimePlatformHelper.IsWeb || RuntimePlatformHelper.IsDesktop) {
            Destroy(gameObject);
            return;
        }

        var isChestVideoEnabled = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;
        if (!isChestVideoEnabled)
            Destroy(gameObject);
    }
    
    #endregion
    
    #region Public Methods

    public void SetButtonImage(Sprite sprite) {
        _buttonImage.sprite = sprite;
    }

    public void SetDefaultButtonImage() {
        SetButtonImage(_defualtButtonImage);
    }

    /// <summary>
    /// Null or empty text falls back to the default label from PirateKingStrings instead of
    /// blanking the label.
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

    public void ShowNotificationIcon() {
        SetNotificationActive(true);
    }

    public void HideNotificationIcon() {
        SetNotificationActive(false);
    }
    
    public void ButtonClickedHandler() {
        ButtonClicked.SafeInvoke();
    }

    public void SetButtonActiveState(bool state) {
        gameObject.SetActive(state);
    }
    
    #endregion
    
    #region Events

    public event Action ButtonClicked;

    #endregion
    
    #region Private Methods

    /// <summary>
    /// The badge is driven as a counter: showing sets a count of 1 and hiding sets 0.
    /// </summary>
    private void SetNotificationActive(bool isActive) {
        _notification.SetNotificationsCount(isActive ? 1 : 0);
    }

    #endregion

    #region Editor Members

    [SerializeField] private Image _buttonImage;
    [SerializeField] private Sprite _defualtButtonImage;
    [SerializeField] private Text _buttonText;
    [SerializeField] private MainMenuNotificationCounter _notification;

    #endregion
}
