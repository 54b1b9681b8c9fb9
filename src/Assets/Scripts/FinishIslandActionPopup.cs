/*
 * An action popup with a secondary message line whose right-to-left flag follows the current
 * localization each time text is set.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class FinishedIslandActionPopup : AbstractActionPopup
{
    [SerializeField]
    private TextMeshProUGUI _smallMessageText;

    public void SetSecondaryText(string msg)
    {
        // Set the direction flag before the text so that right-to-left languages lay out the new
        // message correctly.
        _smallMessageText.isRightToLeftText = LocalizationManager.IsRight2Left;
        _smallMessageText.text = msg;
    }
}
