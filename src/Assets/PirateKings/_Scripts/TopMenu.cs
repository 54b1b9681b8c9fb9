/*
 * Slides a top panel into view, then slides a scrolling content area in below it, and reverses
 * both on close. Show hides other GUI, tweens the panel from its close position to its open
 * position, and either runs ShowContent or, in top-bar-only mode, just records the list to drag.
 * Close runs CloseContent alongside the panel tween and restores the hidden GUI, while
 * SwitchContent chains CloseContent and ShowContent with the switch timing. Input locks are taken
 * and released across these coroutines, and touch drags feed Update, which scrolls the current
 * list container.
 */
using System.Collections;
using I2.Loc;
using MideRel;
using PirateKings.Input;
using UnityEngine;

[RequireComponent(typeof(MoveTween))]
public class TopMenu : JellySingleton<TopMenu, TopMenu>, ITouchable {
    /// <summary>
    /// Sets what the footer close button does: Close closes the whole menu, and ShowCurrentContent
    /// slides the last content back in after CloseContent kept the footer visible.
    /// </summary>
    private enum FooterCloseFunctionality {
        Close,
        ShowCurrentContent
    }

    public const int VISIBLE_FRIEND_AMOUNT = 5;
    public float BackgroundWebDimensionX = 927f;
    public Transform Content;
    public Easing.EaseType CloseContentEase = Easing.EaseType.OutQuad;
    public Easing.EaseType CloseTabEase = Easing.EaseType.OutQuad;
    public float CloseTabOffset = -38f;
    public float FoldWebWidth = 3.35f;
    public GameObject IconBackground;
    public Vector3 IconBackgroundWebPosition = new Vector3(-320.5444f, -138.1885f, -1f);
    public Transform LoadingIconPosition;
    public Transform LoadingIconWebPosition;
    public Easing.EaseType ShowContentEase = Easing.EaseType.OutQuad;
    public float ShowContentTime = 0.75f;
    public Easing.EaseType ShowTabEase = Easing.EaseType.OutQuad;
    public float ShowTabTime = 0.3f;
    public Resizable3Slice ScrollFold;
    public float ScrollColliderCenterWeb = -40.27f;
    public float ScrollColliderSizeWeb = 839.6f;
    public Easing.EaseType SwitchContentCloseEase = Easing.EaseType.OutQuad;
    public Easing.EaseType SwitchContentShowEase = Easing.EaseType.OutQuad;
    public float SwitchContentTime = 0.40f;
    public Transform Scroll;
    public tk2dSlicedSprite BottomBackground;
    public Transform CloseTab;
    public tk2dSlicedSprite Background;
    public Vector3 WoodBackgroundWebScale = new Vector3(1.45f, 1.45f, 1f);
    public float WoodBackgroundPositionY = 48.15f;
    public Transform WoodBackground;
    public TMPro.TextMeshProUGUI Title;
    private Vector3 _bgClosePos;
    private Vector3 _bgCloseWithFooterPos;
    private Vector3 _bgOpenPos;
    private ITopMenuContentLegacy _currentContentLegacy;
    private GameObject _currentContentGO;
    private IListItemContainer _currentListContainer;
    private bool _isDragging;
    private bool _isTopPinned;
    private float _lastDragYPos;
    private Vector3 _openedPos;
    /// <summary>
    /// True after CloseContent ran with keepFooter, meaning Scroll sits at _bgCloseWithFooterPos
    /// rather than fully closed.
    /// </summary>
    private bool _isFooterShown;
    private tk2dSprite _woodBackgroundSprite;
    private BoxCollider _scrollCollider;
    private FooterCloseFunctionality _footerCloseFunctionality;

    private InputLockObject _inputLockShowTopMenu;
    private InputLockObject _inputLockShowOnlyTopBar;
    private InputLockObject _inputLockCloseContent;
    private InputLockObject _inputLockSwitchContent;
    private InputLockObject _inputLockContentShowing;

    private InputLockRequest _inputLockRequestShowingContent = new InputLockRequest(InputMode.GuiOnly,
            "TopMenu", "Top menu Showing contentLegacy", false);

    private InputLockRequest _inputLockRequestShowTopMenu = new InputLockRequest(InputMode.None,
            "TopMenu", "Show top menu", false);

    private InputLockRequest _inputLockRequestSwitchContent = new InputLockRequest(InputMode.None,
            "TopMenu", "Switch contentLegacy", false);

    private InputLockRequest _inputLockRequestCloseContent = new InputLockRequest(InputMode.None,
            "TopMenu", "Close contentLegacy", false);

    private InputLockRequest _inputLockRequestOnlyTopBar = new InputLockRequest(InputMode.GuiOnly,
            "TopMenu", "Show only top bar", false);


    public bool IsContentOpen { get; private set; }
    public bool IsVisible { get; private set; }

    public float BottomYPosition { get; private set; }

    public bool IsOpen {
        get { return gameObject.activeSelf; }
    }

    public void OnRelease() {
        return;
    }

    /// <summary>
    /// Starts a drag; Update then scrolls the list by the per-frame change in pointer Y until the
    /// mouse button is released.
    /// </summary>
    public void OnTouch() {
        _isDragging = true;
        _lastDragYPos = UnityEngine.Input.mousePosition.y;
    }

    public override void Init() {
        // Setup is skipped until the game manager reports init, so the close positions and the
        // Android close handler stay unset if this is called earlier.
        if (!GameManager.Instance.IsInit)
            return;
        _scrollCollider = Scroll.GetComponent<BoxCollider>();
        _woodBackgroundSprite = WoodBackground.GetComponent<tk2dSprite>();
        _openedPos = new Vector3(0f, 0f, transform.localPosition.z);

        Bounds bottomBounds = BottomBackground.GetBounds();
        Bounds topBounds = Background.GetBounds();
        topBounds.Encapsulate(bottomBounds);
        Transform scrollFold = ScrollFold.transform;
        // Closed Scroll position is twice the height of the combined background bounds above the
        // open position (y 0), which moves the content out of view.
        _bgClosePos = new Vector3(0f, topBounds.size.y * 2f, Scroll.localPosition.z);
        // The footer variant sits lower by the wood background height plus half the fold collider
        // height, so part of the footer stays visible.
        _bgCloseWithFooterPos = _bgClosePos +
                                (_woodBackgroundSprite.GetBounds().size.y +
                                 scrollFold.GetComponent<Collider>().bounds.size.y * .5f) * Vector3.down;

        _bgOpenPos = new Vector3(0f, 0f, Scroll.localPosition.z);
        BottomYPosition = Mathf.Abs(scrollFold.localPosition.y - Content.localPosition.y) + 70f;

        Scroll.localPosition = _bgClosePos;

        JellyServiceLocator.AndroidInput.OnCloseMenu += GotCloseEvent;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        JellyServiceLocator.AndroidInput.OnCloseMenu -= GotCloseEvent;
    }

    private Vector3 RecalculateClosePosition() {
        // Panel close position is the wood background height plus the icon background height, the
        // latter counted only while the icon is active; hiding the icon shortens the slide.
        float height = IconBackground.activeSelf ? IconBackground.GetComponent<tk2dSprite>().GetBounds().size.y : 0;
        return new Vector3(0f, _woodBackgroundSprite.GetBounds().size.y + height,
            transform.localPosition.z);
    }

    /// <summary>
    /// Android close handler: it returns false unless the menu is active and content is open;
    /// otherwise it starts Close and returns true.
    /// </summary>
    private bool GotCloseEvent() {
        if (!IsOpen || !IsContentOpen)
            return false;
        StartCoroutine(Close());
        return true;
    }

    /// <summary>
    /// Runs when the object first starts and hides the menu after half a second; Show reactivates
    /// it later.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(.5f);
        gameObject.SetActive(false);
    }

    void Update() {
        // Without a list container there is nothing to scroll, so drags are ignored.
        if (!_isDragging || _currentListContainer == null)
            return;

        if (UnityEngine.Input.GetMouseButtonUp(0)) {
            _isDragging = false;
            _currentListContainer.ScrollRelease();
            return;
        }
        // The delta is measured against the previous frame's pointer Y, so each frame scrolls only
        // by the latest movement.
        float deltaY = UnityEngine.Input.mousePosition.y - _lastDragYPos;
        _lastDragYPos = UnityEngine.Input.mousePosition.y;

        _currentListContainer.UpdateScroll(deltaY, true);
    }

    public void UnpinTop(bool showSideMenu = true, bool showTopRightMenu = true) {
        // The pin flag is cleared before Close so that Close takes the full path that slides the
        // panel away, instead of the early pinned exit.
        _isTopPinned = false;
        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockShowOnlyTopBar);
        StartCoroutine(Close(showSideMenu, showTopRightMenu));
    }

    public void OnCloseButton() {
        switch (_footerCloseFunctionality) {
            case FooterCloseFunctionality.Close:
                StartCoroutine(Close());
                break;
            case FooterCloseFunctionality.ShowCurrentContent:
                ShowCurrentContent();
                break;
        }
    }

    public IEnumerator Close() {
        yield return StartCoroutine(Close(true, true));
    }

    public IEnumerator Close(bool showSideMenu, bool showTopRightMenu) {
        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine) {
            GUIManager.Instance.ShowBuyTokensButton();
        }
        UnpinCloseFromTop();

        // After a footer-only close, Scroll is parked at the footer position, so it is first sent
        // fully up.
        if (_isFooterShown) {
            Vector3JellyTween.Play<MoveTween>(Scroll.gameObject, _bgClosePos, .30F, CloseContentEase, 0F, true);
        }

        MideRel.JellyServiceLocator.MainMenuInterface.SetActive(true);
        // Content close runs at the same time as this coroutine; the panel tween starts at least a
        // quarter of ShowContentTime later, and crt is awaited before the menu is deactivated.
        Coroutine crt = StartCoroutine(CloseContent());
        yield return new WaitForSeconds(ShowContentTime / 4);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.TopMenuHide);

        // With the top bar pinned, only the content closes: the panel stays active and visible,
        // AttackMenu is reset, and the top-bar input lock is released.
        if (_isTopPinned) {
            yield return crt;
            AttackMenu.Instance.Reset();
            MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockShowOnlyTopBar);
            yield break;
        }
        Vector3JellyTween.Play<MoveTween>(gameObject, RecalculateClosePosition(), ShowTabTime, CloseTabEase, 0F, true);
        yield return new WaitForSeconds(ShowTabTime / 2);

        if (_currentContentLegacy != null) {
            _currentContentLegacy.Reset();
            _currentContentLegacy.Hide();
        }

        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView) {
            if (IslandManager.Instance.CheckIslandCompletion())
                GUIManager.Instance.ShowFinishIsland();
            else if (!IslandNameView.Instance.IsOpen) {
                StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));
            }
        }

        if (showSideMenu) {
            GUIManager.Instance.ShowSideMenu();
        }
        if (showTopRightMenu) {
            GUIManager.Instance.ShowTopRightMenu();
            if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView) {
                GUIManager.Instance.ShowPromotionalIcon();
            }
        }

        // Waits for CloseContent to finish, so content is marked closed and deactivated before the
        // showing lock is released and the menu is hidden.
        yield return crt;
        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockContentShowing);

        IsVisible = false;
        gameObject.SetActive(false);
        JellyServiceLocator.GameplayEventBus.ReportTopMenuOpenStateChange(false);
        GUIManager.Instance.ShowNavigationButtons(false);
    }

    public IEnumerator Show(ITopMenuContentLegacy contentLegacy, GameObject currentListItemContainer, bool showIconBackground, string title = null,
            bool showOnlyTopBar = false) {
        // Cleared so that a later Close skips the extra footer tween.
        _isFooterShown = false;

        // Held with InputMode.None for the whole opening sequence and released only after the
        // content has finished showing.
        _inputLockShowTopMenu = MideRel.JellyServiceLocator.InputManager.LockInput(_inputLockRequestShowTopMenu);

        GUIManager.Instance.HideSideMenu(true);
        GUIManager.Instance.HideTopRightMenu(true);
        GUIManager.Instance.HideNavigationButtons();

        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine) {
            GUIManager.Instance.HideBuyTokensButton();
        }
        _currentContentLegacy = contentLegacy;

        _isTopPinned = showOnlyTopBar;

        IconBackground.SetActive(showIconBackground);

        if (string.IsNullOrEmpty(title)) {
            Title.gameObject.SetActive(false);
        }
        else {
            Title.gameObject.SetActive(true);
            Title.text = title;
        }

        gameObject.SetActive(true);

        // The panel snaps to its close position before tweening to _openedPos, so each open slides
        // in from the position that matches the current icon state.
        transform.localPosition = RecalculateClosePosition();
        Vector3JellyTween.Play<MoveTween>(gameObject, _openedPos, ShowTabTime, ShowTabEase, 0F, true);
        IsVisible = true;
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.TopMenuShow);

        if (GUIManager.Instance.FinishedIsland.IsVisible) {
            GUIManager.Instance.HideFinishIsland();
        }

        if (IslandNameView.Instance.IsOpen) {
            IslandNameView.Instance.Hide();
        }

        // Top-bar-only mode shows no content but still records the list container so Update can
        // drag-scroll it.
        if (!showOnlyTopBar) {
            yield return StartCoroutine(ShowContent(currentListItemContainer));
        }
        else {
            if (currentListItemContainer != null) {
                _currentContentGO = currentListItemContainer;
                SetCurrentListContainer(currentListItemContainer);
            }
        }

        MideRel.JellyServiceLocator.MainMenuInterface.SetActive(false);

        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockShowTopMenu);
        // Top-bar mode keeps a GuiOnly lock until UnpinTop or the pinned branch of Close releases
        // it.
        if (showOnlyTopBar) {
            _inputLockShowOnlyTopBar = MideRel.JellyServiceLocator.InputManager.LockInput(_inputLockRequestOnlyTopBar);
        }
    }

    public IEnumerator CloseContent(bool reset = false, bool didSwitch = false, bool keepFooter = false) {
        // The showing lock is released first, even when no content is open.
        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockContentShowing);
        // Reset runs before the open check, so it applies even when content is already closed.
        if (reset && _currentContentLegacy != null)
            _currentContentLegacy.Reset();

        if (IsContentOpen == false)
            yield break;

        _inputLockCloseContent = MideRel.JellyServiceLocator.InputManager.LockInput(_inputLockRequestCloseContent);

        // keepFooter parks Scroll at the footer position; didSwitch uses the switch duration for
        // both the tween and the wait, so a following ShowContent starts once this tween ends.
        Vector3JellyTween.Play<MoveTween>(Scroll.gameObject, keepFooter ? _bgCloseWithFooterPos : _bgClosePos,
                didSwitch ? SwitchContentTime : ShowContentTime, CloseContentEase, 0F, true);
        yield return new WaitForSeconds(didSwitch ? SwitchContentTime : ShowContentTime);

        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockCloseContent);

        // With the footer kept, the close button re-opens this content instead of closing the
        // menu.
        SetFooterCloseFunctionality(!keepFooter);
        _isFooterShown = keepFooter;

        IsContentOpen = false;
        // The content object is deactivated only after the slide-out wait.
        if (_currentContentGO != null)
            _currentContentGO.SetActive(false);
    }

    public IEnumerator ShowContent(GameObject content, bool didSwitch = false) {
        content.SetActive(true);
        _currentContentGO = content;
        // A ListItemContainer2 under the content takes priority as the scroll target; otherwise
        // the content root itself is checked.
        ListItemContainer2 listObject = content.GetComponentInChildren<ListItemContainer2>();
        if (listObject != null) {
            SetCurrentListContainer(listObject.gameObject);
        }
        else {
            SetCurrentListContainer(content);
        }

        Vector3JellyTween.Play<MoveTween>(Scroll.gameObject, _bgOpenPos, didSwitch ? SwitchContentTime : ShowContentTime,
            ShowContentEase, 0F, true);
        SetFooterCloseFunctionality(true);
        yield return new WaitForSeconds(didSwitch ? SwitchContentTime : ShowContentTime);
        // IsContentOpen becomes true only after the tween time, so GotCloseEvent and SwitchContent
        // treat content that is still sliding in as closed.
        IsContentOpen = true;

        // Releases the lock taken by SwitchContent, then takes the GuiOnly showing lock, which
        // CloseContent and SwitchContent later release.
        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockSwitchContent);
        _inputLockContentShowing = MideRel.JellyServiceLocator.InputManager.LockInput(_inputLockRequestShowingContent);
    }

    private void SetCurrentListContainer(GameObject toGet) {
        // A ListItemContainer on the object wins; otherwise ListItemContainer2 is used, and if
        // neither exists the field becomes null, which turns off dragging in Update.
        ListItemContainer listContainer = toGet.GetComponent<ListItemContainer>();
        if (listContainer != null) {
            _currentListContainer = listContainer;
        }
        else {
            _currentListContainer = toGet.GetComponent<ListItemContainer2>();
        }
    }

    public IEnumerator SwitchContent(GameObject newContent) {
        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputLockContentShowing);
        _inputLockSwitchContent = MideRel.JellyServiceLocator.InputManager.LockInput(_inputLockRequestSwitchContent);

        AudioManager.SoundFXType soundType;
        // Plays the change sound when open content is replaced and the show sound when content was
        // closed.
        if (IsContentOpen) {
            soundType = AudioManager.SoundFXType.TopMenuChange;
        }
        else {
            soundType = AudioManager.SoundFXType.TopMenuShow;
        }

        AudioManager.Instance.PlayFX(soundType);

        if (IsContentOpen) {
            yield return StartCoroutine(CloseContent(false, true));
        }

        // Old content is hidden even if it was already closed, before the new one is activated.
        if (_currentContentGO != null) {
            _currentContentGO.SetActive(false);
        }

        if (newContent != null) {
            newContent.SetActive(true);
        }
        yield return StartCoroutine(ShowContent(newContent, true));
    }

    public void PinCloseToTop() {
        // Reparenting to the panel keeps the close tab fixed with the panel while Scroll moves; y
        // −85 and z −5 set its place and depth there.
        CloseTab.parent = transform;
        Vector3 pos = CloseTab.localPosition;
        pos.y = -85f;
        pos.z = -5f;
        CloseTab.localPosition = pos;
    }

    public void UnpinCloseFromTop() {
        // Back under Scroll, the tab moves with the content, using depth z −9 instead of −5.
        CloseTab.parent = Scroll.transform;
        Vector3 pos = CloseTab.localPosition;
        pos.y = -85f;
        pos.z = -9f;
        CloseTab.localPosition = pos;
    }

    public void LoginToFacebook() {
        // The analytics tag depends on whether the current content is AttackMenu.
        GameManager.Instance.ConnectToFacebook(_currentContentLegacy == AttackMenu.Instance
                ? AnalyticsManager.ExtraData.TOP_MENU
                : AnalyticsManager.ExtraData.FB_CONNECT_ERROR_DIALOG);
    }

    public void InviteFriends() {
        StartCoroutine(InvitePopup.Instance.Show(_currentContentLegacy == AttackMenu.Instance
                ? AnalyticsManager.ExtraData.TOP_MENU
                : AnalyticsManager.ExtraData.MAP_BTN, true));
    }

    private void ShowCurrentContent() {
        // Re-shows the last content object with the normal timing; the footer close button calls
        // this in ShowCurrentContent mode.
        StartCoroutine(ShowContent(_currentContentGO));
    }

    private void SetFooterCloseFunctionality(bool isClose) {
        if (isClose) {
            _footerCloseFunctionality = FooterCloseFunctionality.Close;
        }
        else {
            _footerCloseFunctionality = FooterCloseFunctionality.ShowCurrentContent;
        }
    }
}
