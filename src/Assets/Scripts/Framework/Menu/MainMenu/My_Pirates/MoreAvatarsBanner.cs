/*
 * Drives the banner that sells a pirate avatar chest. It fills the banner's images, label, price
 * and buy button from the avatar controller's chest button data, and it runs the purchase round
 * trip. The visuals are built from Initialize. They are rebuilt when the server language is set or
 * a non-duplicate avatar sequence starts, because both events request the available avatar list
 * again and use its CanBuyChest flag. A purchase locks input and shows a loading icon and a
 * half-black background. When the server replies, the banner either starts the avatar received
 * sequence and analytics or passes the cash shortfall to the shop, and then it unlocks input.
 */
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Services;
using PirateKings.Game.MyPirateAvatar;
using PirateKings.Game.MyPirateAvatar.Response;
using PirateKings.Framework.DataTypes;
using PirateKings.GUI.Darkbackground;
using PirateKings.GUI.MainMenu;
using PirateKings.GUI.MainMenu.MyPirates;
using PirateKings.Game.MyPirateAvatar.VisualBehaviours;
using PirateKings.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MoreAvatarsBanner : MonoBehaviour
{

    [SerializeField]
    private Image _backgroundImage;

    [SerializeField]
    private Image _bannerImage;

    [SerializeField]
    private TextMeshProUGUI _labelText;

    [SerializeField]
    private TextMeshProUGUI _priceText;

    [SerializeField]
    private Image _buttonImage;

    [SerializeField]
    private Sprite _activeButtonImage;

    [SerializeField]
    private Color _activeButtonColor;

    [SerializeField]
    private Color _inactiveButtonImageColor;

    [SerializeField]
    private Color _inactiveButtonTextColor;

    [SerializeField]
    private Sprite _inactiveButtonImage;

    [SerializeField]
    private TextMeshProUGUI _buyButtonText;

    [SerializeField]
    private UnityEngine.UI.Button _button;

    /// <summary>
    /// Plays the reveal after a valid purchase. Its NonDuplicateAvatarSequenceStarted event
    /// triggers a refresh of this banner.
    /// </summary>
    [SerializeField]
    private PirateAvatarReceivedSequenceManager _avatarReceivedSequenceManager;

    /// <summary>
    /// Instantiated on each opening of the avatars page that passes the check in
    /// StartTutorialIfNeeded.
    /// </summary>
    [SerializeField]
    private FirstTimeAvatarTutorial _avatarTutorialPrefab;

    /// <summary>
    /// Taken in BuyAvatar and released only at the end of HandlePurchaseResponse.
    /// </summary>
    private InputLockObject _lockAllInput;
    private const string BUY_PIRATE_AVATAR_SUCCESS = "User SUCCESSFULLY bought Pirate Avatar, Cash: {0}, Pirate ID: {1}";
    private const string BUY_PIRATE_AVATAR_FAIL = "User FAILED to buy Pirate Avatar";

    private void Awake()
    {
        // Subscribed in Awake rather than Start, so a language response that arrives before the
        // first frame still refreshes the banner. OnDestroy removes it.
        JellyServiceLocator.GameplayEventBus.ServerLanguageSet += OnServerLanguageSet;
    }

    void Start()
    {
        // Removing the handler before adding it keeps a single subscription even if the handler
        // was already attached.
        _avatarReceivedSequenceManager.NonDuplicateAvatarSequenceStarted -= OnNonDuplicateAvatarSequenceStarted;
        _avatarReceivedSequenceManager.NonDuplicateAvatarSequenceStarted += OnNonDuplicateAvatarSequenceStarted;

        JellyServiceLocator.MainMenuInterface.SecondPageOpened -= OnSecondPageOpened;
        JellyServiceLocator.MainMenuInterface.SecondPageOpened += OnSecondPageOpened;
    }

    private void OnSecondPageOpened(MainMenuState state)
    {
        // Only the My Pirate Avatars page can start the tutorial. Other second pages are ignored.
        if (state == MainMenuState.MyPirateAvatarsOpened)
        {
            this.StartTutorialIfNeeded();
        }
    }

    private void OnServerLanguageSet(SetLanguageResponse response)
    {
        this.GetAvailablePirateAvatarsList();
    }

    private void GetAvailablePirateAvatarsList()
    {
        CkmClient.GetAvailablePirateAvatarsList(this.OnAvailablePirateAvatarsResponseReceived);
    }

    private void StartTutorialIfNeeded()
    {
        // The tutorial starts only when no other tutorial is running and the player owns two
        // avatars or fewer. For example, 2 owned starts it and 3 does not.
        var shouldStartTutorial = !TutorialManager.Instance.InTutorial && JellyServiceLocator.PirateAvatarsInventory.OwnedAvatarCount <= 2;
        if (shouldStartTutorial)
        {
            var tutorial = Instantiate(_avatarTutorialPrefab);
            // Passing worldPositionStays as false keeps the prefab's local layout under the new
            // parent.
            tutorial.gameObject.transform.SetParent(this.transform.parent, false);
            // After SetParent the tutorial is the last child. Index childCount-2 moves it back one
            // place, so it draws above every sibling except the one that was last before it.
            tutorial.gameObject.transform.SetSiblingIndex(this.transform.parent.childCount-2);

            Vector3 buttonPosition = _buttonImage.rectTransform.position;
            // Moves the point down by half the button rect's height. That is the bottom edge when
            // the pivot is centred and the scale is one.
            buttonPosition.y -= (_buttonImage.rectTransform.rect.height * 0.5f);

            // Passes the anchor point and the buy button's onClick event to the tutorial.
            tutorial.StartFirstAvatarTutorial(buttonPosition, _button.onClick);
        }
    }

    public void Initialize()
    {
        // Uses the controller's stored flag. The server-driven refresh uses the flag from the list
        // response instead.
        var canBuyChest = JellyServiceLocator.PirateAvatarController.CanBuyChest;
        SetupImagesAndButtons(canBuyChest);
    }

    /// <summary>
    /// The active state is applied first. SetBuyButton may later replace the button sprite once its
    /// image has downloaded.
    /// </summary>
    private void SetupImagesAndButtons(bool active)
    {
        SetButtonActiveState(active);
        var chestButton = JellyServiceLocator.PirateAvatarController.ChestButtonData;
        SetTopBackgroundImage(chestButton.BgUrl);
        SetBannerImage(chestButton.BannerUrl);
        SetLabel(chestButton.Label);
        SetBuyButton(chestButton);
        SetPrice(chestButton.Price);
    }

    private void SetButtonActiveState(bool active)
    {
        _button.interactable = active;
        // In the active state one colour serves both the button image and its text. The inactive
        // state uses a separate colour for each.
        _buttonImage.sprite = active ? _activeButtonImage : _inactiveButtonImage;
        _button.image.color = active ? _activeButtonColor : _inactiveButtonImageColor;
        _buyButtonText.color = active ? _activeButtonColor : _inactiveButtonTextColor;
    }

    private void SetTopBackgroundImage(string bgUrl)
    {
        LoadAndSetImage(bgUrl, _backgroundImage);
    }

    private void SetBannerImage(string bannerUrl)
    {
        LoadAndSetImage(bannerUrl, _bannerImage);
    }

    private void SetLabel(string label)
    {
        // A null or empty label leaves the previous text in place.
        if (string.IsNullOrEmpty(label) == true)
        {
            return;
        }

        _labelText.text = label;
    }

    private void SetBuyButton(BuyChestButton buyChestData)
    {
        // Empty button text keeps whatever text was set before.
        if (!string.IsNullOrEmpty(buyChestData.BtnTxt))
        {
            _buyButtonText.text = buyChestData.BtnTxt;
        }
        LoadAndSetImage(buyChestData.BtnUrl, _buttonImage);
    }


    private void SetPrice(long price)
    {
        // N0 groups thousands and drops decimals for the current culture, so 25000 becomes 25,000
        // where commas separate groups. A zero or negative price shows the Free word instead.
        string priceString = price.ToString("N0");
        if (price <= 0)
        {
            priceString = PirateKingStrings.SimpleWords.Free;
        }
        _priceText.text = priceString;
    }

    private void LoadAndSetImage(string url, Image image)
    {
        // With no URL, the image keeps its existing sprite.
        if (string.IsNullOrEmpty(url) == true)
        {
            return;
        }

        ICoroutineService cs = JellyServiceLocator.CoroutineService;
        // The download runs on the shared coroutine service rather than on this component, so it
        // can finish after this banner is gone. That is why the callback checks whether the image
        // was destroyed.
        cs.StartCoroutine(JellyServiceLocator.FileCacheManager.GetTexture(url, (texture, isLoaded) =>
        {
            if (isLoaded == true && texture != null)
            {
                // Skips the assignment if the target Image was destroyed while the texture was
                // loading.
                if (image.gameObject == null || image.IsDestroyed())
                {
                    return;
                }
                // The sprite covers the whole texture and has a centred pivot.
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                    new Vector2(0.5f, 0.5f));
            }
        }));

    }

    public void OnBuyChestButtonGUI()
    {
        BuyAvatar();
    }

    void BuyAvatar()

    {
        // Input stays locked until HandlePurchaseResponse unlocks it, whatever the outcome.
        _lockAllInput = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "Lock input on buy avatar chest"));

        LoadingIcon.Instance.Show();
        StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.HalfBlack));
        JellyServiceLocator.PirateAvatarController.BuyAvatar(response =>
                {
                    // The loading icon is hidden as soon as any reply arrives, valid or not.
                    LoadingIcon.Instance.Hide();
                    HandlePurchaseResponse(response);
                });
    }

    void HandlePurchaseResponse(BuyPirateAvatarResponse response)
    {
        // Cash is refreshed from the latest player image in both outcomes.
        GUIManager.Instance.UpdateCash(CkmClient.LatestPlayerImage.Cash);

        if (response.IsValid)
        {
            // The valid path does not clear the half-black background here. Only the failure path
            // does.
            OnValidAvatarPurchase(response);
            UpdateAvatarsCollected(response);
        }
        else
        {
            StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None));
            PirateKings.Game.MyPirateAvatar.Response.BuyChestButton chestButton =
                    JellyServiceLocator.PirateAvatarController.ChestButtonData;

            long currentPlayerCash = CkmClient.LatestPlayerImage.Cash;
            // This is the shortfall passed to the shop. For example, a price of 5000 and cash of
            // 3000 give 2000. The value goes negative when cash already covers the price.
            long cashRequired = chestButton.Price - currentPlayerCash;

            ShopManager.Instance.CheckPurchaseResponse(response,cashRequired,PopupTrigger.AvatarChest);
        }

        // Tracing and unlocking happen for both valid and failed replies.
        TraceLogPirateAvatarPurchase(response);

        JellyServiceLocator.InputManager.UnlockInput(_lockAllInput);
    }

    /// <summary>
    /// This function is used to Update the total number of avatars that the user has collected (with duplicates)
    /// </summary>
    /// <param name="response">Buy avatar response from the server</param>
    private void UpdateAvatarsCollected(BuyPirateAvatarResponse response)
    {
        // A response counts if it is a new avatar or names a duplicate avatar id. With neither,
        // nothing is sent to analytics.
        var receivedNewAvatarOrCredits = response.IsNew || !response.DuplicateAvatarId.IsNullOrEmpty();
        if (!receivedNewAvatarOrCredits)
        {
            return;
        }
        // New avatars report PirateAvatar, and duplicates report DuplicateAvatarId.
        var avatarID = response.IsNew ? response.PirateAvatar : response.DuplicateAvatarId;
        var avatarIDs = new List<string>() { avatarID };
        AnalyticsManager.UpdateAvatarsCollected(avatarIDs);
    }

    void OnValidAvatarPurchase(BuyPirateAvatarResponse response)
    {
        PirateAvatarReceiveSequenceData sequenceData =
                PirateAvatarReceiveSequenceData.FromAvatarBoughtResponse(response);

        // The sequence starts before analytics logging. Both use the same sequence data.
        _avatarReceivedSequenceManager.StartPirateAvatarReceivedSequence(sequenceData);
        LogRecivedChest(sequenceData);
    }

    /// <summary>
    /// This function prepares and logs a receivedChest event to Analytics.
    /// </summary>
    /// <param name="sequenceData">The sequenceData from which to get the data to log.</param>
    private void LogRecivedChest(PirateAvatarReceiveSequenceData sequenceData)
    {
        // Logs one avatar per chest. The duplicate flag is the inverse of IsNew, and both the
        // claimed and the total credits take PirateCreditsAmount.
        var recivedChestData = new RecivedChest
        {
            PrizeType = AnalyticsManager.PrizeType.Avatar,
            PrizeAmount = 0x01,
            ChestID = sequenceData.ChestID,
            ChestType = sequenceData.ChestType.ToString(),
            ChestPrice = JellyServiceLocator.PirateAvatarController.ChestButtonData.Price,
            ChestTrigger = AnalyticsManager.GetChestTriggerFromOrigin(sequenceData.Origin),
            AvatarName = sequenceData.PirateAvatar,
            IsAvatarDuplicate = !sequenceData.IsNew,
            AvatarCreditsGained = sequenceData.CreditAdded,
            AvatarCreditsClaimed = sequenceData.PirateCreditsAmount,
            TotalAvatarCredits = sequenceData.PirateCreditsAmount,
        };

        AnalyticsManager.LogReceivedChest(recivedChestData);
    }

    private void OnNonDuplicateAvatarSequenceStarted()
    {
        // Same refresh as after a server language change.
        CkmClient.GetAvailablePirateAvatarsList(OnAvailablePirateAvatarsResponseReceived);
    }

    private void OnAvailablePirateAvatarsResponseReceived(GetAvailablePirateAvatarsListResponse response)
    {
        // A missing or invalid response leaves the banner as it was.
        if (response == null || !response.IsValid)
        {
            return;
        }
        // Promo assets are loaded into the controller before SetupImagesAndButtons reads
        // ChestButtonData from it.
        JellyServiceLocator.PirateAvatarController.LoadMyPirateSettingsPromoAssets(response);
        SetupImagesAndButtons(response.CanBuyChest);
    }

    private void TraceLogPirateAvatarPurchase(BuyPirateAvatarResponse response)
    {
        string message;
        if (response.IsValid)
        {
            // Price and cash are read at logging time, after UpdateCash has run in
            // HandlePurchaseResponse.
            message = string.Format(
                "The user received a pirate avatar: id: {0}, origin: {1}, price: {2}, current cash: {3}, isNew: {4}, credits added {5}, total credits {6}",
                response.PirateAvatar,
                response.Origin,
                JellyServiceLocator.PirateAvatarController.ChestButtonData.Price,
                GUIManager.Instance.TopMenuCash.CurrentCash,
                response.IsNew,
                response.CreditAdded,
                response.PirateCreditsAmount);
        }
        else
        {
            message = BUY_PIRATE_AVATAR_FAIL;
        }

        JellyServiceLocator.TraceLogManager.WriteEntry(message);
    }

    protected void OnDestroy()
    {
        JellyServiceLocator.MainMenuInterface.SecondPageOpened -= OnSecondPageOpened;
        JellyServiceLocator.GameplayEventBus.ServerLanguageSet -= OnServerLanguageSet;
    }

    /// <summary>
    /// Shorthand for the service locator's client.
    /// </summary>
    private CKMClient CkmClient
    {
        get { return JellyServiceLocator.CkmClient; }
    }
}
