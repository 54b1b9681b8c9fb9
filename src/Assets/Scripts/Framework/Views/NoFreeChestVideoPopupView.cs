/*
 * Popup whose body shows either a text message or a countdown timer, never both. Other setters
 * fill the title, subtitle and button label, and the close handler reports a close to the base.
 */
using PirateKings.Framework.Views;
using TMPro;
using UnityEngine;

public class NoFreeChestVideoPopupView : BasePopupView
{
    [SerializeField]
    private TextMeshProUGUI _title;

    [SerializeField]
    private TextMeshProUGUI _subTitle;

    [SerializeField]
    private TextMeshProUGUI _textMessage;

    [SerializeField]
    private TextMeshProUGUI _timer;

    [SerializeField]
    private TextMeshProUGUI _buttonText;

    public void SetTextMessage(string text)
    {
        // Showing the message hides the timer, so whichever of SetTextMessage or SetTimerText runs
        // last decides which of the two is visible.
        _timer.gameObject.SetActive(false);
        _textMessage.gameObject.SetActive(true);
        _textMessage.text = text;
    }

    public void SetTextMessageAlignment(TextAlignmentOptions alignment)
    {
        _textMessage.alignment = alignment;
    }

    public void SetTitle(string text)
    {
        _title.text = text;
    }

    public void SetSubTitle(string text)
    {
        _subTitle.text = text;
    }

    public void SetTimerText(string text)
    {
        // Works like SetTextMessage the other way round: the timer replaces the message.
        _textMessage.gameObject.SetActive(false);
        _timer.gameObject.SetActive(true);
        _timer.text = text;
    }

    public void SetButtonText(string text)
    {
        _buttonText.text = text;
    }

    public void CloseButtonClickHandler()
    {
        ReportCloseClicked();
    }
}
