/*
 * Shows a star-rating prompt and, once the player picks a rating, swaps it for a low-rating or
 * high-rating follow-up screen, logging analytics along the way. Show activates the object,
 * subscribes to the back button and to the stars' Rated event, makes the popup modal and fades it
 * in. OnRated sets _didRate. OnPopupClosed reads _didRate to log a cancel when the shared message
 * popup closes without a rating. Close undoes the subscriptions and the modal state. Support,
 * AppStore and the back button all close through the shared message popup.
 */
using System.Collections;
using I2.Loc;
using MideRel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RatingPopup : MonoBehaviour
{
    public GameObject BadRatingScreen;
    public GameObject GoodRatingScreen;
    public GameObject RatingScreen;
    public TextMeshProUGUI StarRatingText;
    public Text RateUsButtonText;
    public Text TitleText;
    public AnalyticsPopupData _analyticsPopupData;

    [SerializeField] private StarsRating _ratingStars;
    [SerializeField] private GameObject _closePopupButton;
    [SerializeField] private GUIFader _fadingObject;
    private bool _didRate;

    protected void Awake()
    {
        // Subscribed once per instance, so OnPopupClosed guards for the case where this instance
        // is destroyed or hidden when the event fires.
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.OnPopupClosed += OnPopupClosed;
        _analyticsPopupData = new AnalyticsPopupData(MessagePopup.PopupType.Rating);
    }

    private void OnPopupClosed()
    {
        // `!this` uses Unity's overloaded bool, which is false for a destroyed object, so a
        // handler that outlived its object returns early; the active check limits cancel logging
        // to a visible rating popup.
        if (!this || !gameObject || !gameObject.activeSelf)
        {
            return;
        }

        if (!_didRate)
        {
            AnalyticsManager.LogSimpleEvent(AnalyticsManager.SimpleEventType.Rating_User_Canceled);
        }
    }

    public IEnumerator Show()
    {
        gameObject.SetActive(true);
        RatingScreen.SetActive(true);
        BadRatingScreen.SetActive(false);
        GoodRatingScreen.SetActive(false);

        // Removing before adding keeps exactly one subscription even when Show runs again on the
        // same instance.
        JellyServiceLocator.AndroidInput.OnClosePopup -= AndroidInputOnOnClosePopup;
        JellyServiceLocator.AndroidInput.OnClosePopup += AndroidInputOnOnClosePopup;

        // Reset on every showing so a rating from an earlier showing doesn't suppress the cancel
        // event.
        _didRate = false;
        _ratingStars.Rated -= OnRated;
        _ratingStars.Rated += OnRated;
        // The popup becomes the modal root first; the close button and the stars are then added so
        // they stay clickable.
        JellyServiceLocator.InputManager.SetModal(gameObject);
        JellyServiceLocator.InputManager.AddToModal(_closePopupButton);
        _ratingStars.MakeStarsModal();

        yield return StartCoroutine(_fadingObject.FadeIn(null));
    }

    private bool AndroidInputOnOnClosePopup()
    {
        // Closes with the same PopupClosed reason that Support and AppStore use.
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.Close(AnalyticsManager.ExtraData.PopupClosed);
        return true;
    }


    private void OnDestroy()
    {
        _ratingStars.Rated -= OnRated;
    }

    public void Close()
    {
        AnalyticsManager.LogPopupClosed(_analyticsPopupData);

        JellyServiceLocator.AndroidInput.OnClosePopup -= AndroidInputOnOnClosePopup;
        _ratingStars.Rated -= OnRated;
        JellyServiceLocator.InputManager.ClearModal();
        gameObject.SetActive(false);
    }

    private void OnRated(int rating)
    {
        _didRate = true;
        AnalyticsManager.LogRating(rating);
        RatingScreen.SetActive(false);

        // Ratings of 3 or less go to the bad screen and 4 or more to the good one; for example, 3
        // shows BadRatingScreen and 4 shows GoodRatingScreen with "4" in StarRatingText.
        if (rating <= 3)
        {
            // The follow-up screen is added to the modal set so its buttons accept input while the
            // rest stays blocked.
            JellyServiceLocator.InputManager.AddToModal(BadRatingScreen.gameObject);
            BadRatingScreen.SetActive(true);
        }
        else
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.Beams.SetActive(true);
            JellyServiceLocator.InputManager.AddToModal(GoodRatingScreen.gameObject);
            GoodRatingScreen.SetActive(true);
            StarRatingText.text = rating.ToString();
            RateUsButtonText.text = PirateKingStrings.SimpleTextPopup.GooglePlayUpperCase;
            // Appended to whatever the title already holds, not assigned.
            TitleText.text += PirateKingStrings.SimpleTextPopup.GooglePlay;
        }
    }

    public void Support()
    {
        Application.OpenURL("https://support.example/help/Support.aspx");
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.Close(AnalyticsManager.ExtraData.PopupClosed);
    }

    public void AppStore()
    {

        ExternalLinkManager.OpenAppInStore();
        JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.Close(AnalyticsManager.ExtraData.PopupClosed);
    }
}
