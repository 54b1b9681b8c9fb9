/*
 * Binds a toggle to the send-fourth-shield setting that SaveManager stores. Awake hides the object
 * unless both fourth shield and gifting are enabled, and it still sets the toggle from the saved
 * value.
 */
using PirateKings.UGUi;
using UnityEngine;
using UnityEngine.UI;

public class SendFourthShieldGuiController : MonoBehaviour
{

    [SerializeField] private ToggleOnOff _autoSpinToggleButton;        
    [SerializeField] private Toggle _toggle;

    public bool IsSendFourthShieldActiveUserCtrl
    {
        get { return SaveManager.GetFourthShieldActiveUserCtrl(); }
        set { SaveManager.SetFourthShieldActiveUserCtrl(value); }
    }

    void Awake()
    {
        ClientABVariables abVars = LoginResponseContainer.LoginResponse.Variables;
        if (!abVars.fourth_shield_enabled || !abVars.gifting_enabled)
        {
            gameObject.SetActive(false);
        }
        // The toggle is set even when the object has just been hidden.
        _toggle.isOn = IsSendFourthShieldActiveUserCtrl;
            
    }

    public void OnSwitchToggle(bool isActive)
    {
        // Stores the toggle component's current state rather than the argument.
        IsSendFourthShieldActiveUserCtrl = _toggle.isOn;
    }
}
