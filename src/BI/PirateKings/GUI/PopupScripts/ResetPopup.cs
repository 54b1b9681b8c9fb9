/*
 * Fading popup that, while shown, limits modal input to its close and yes buttons and otherwise
 * defers to the base popup.
 */
using UnityEngine;

public class ResetPopup : FadingPopup
{
    public UIButton YesButton;

    protected override void SetModals()
    {
        MideRel.JellyServiceLocator.InputManager.SetModal(new[] { CloseButton.gameObject, YesButton.gameObject });

    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
