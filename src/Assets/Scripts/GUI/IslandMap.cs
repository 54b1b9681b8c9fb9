/*
 * Builds and runs a scrolling island map that opens and closes with a fold animation, lets the
 * player drag between islands, and, when the island cash collector is enabled, manages pirates, a
 * pirate shop and coin particles on completed islands. Awake caches components and measures the
 * unfolded layout, then starts the SetContent coroutine, which lays out one item per island around
 * the player's island and sets the drag limits. Show waits for that content before Unfold, and the
 * end of the unfold tween unlocks input and enables the close button. Close folds everything back
 * and raises OnClose when the grid finishes shrinking. While dragging, scroll state switches
 * through IsScrolling, and when a drag ends a value tween snaps the content onto the island
 * nearest the centre, whose zero-based index in _centralItemIndex drives the pirate bar, shop and
 * coins.
 */
using System;
using System.Collections;
using PirateKings.Assets.Scripts.Managers.AssetBundleManagment.IslandsMapAssetBundlePackages;
using MideRel.Extensions;
using PirateKings.Input;
using UnityEngine;
using MideRel;
using MideRel.Logs;
using PirateKings.GUI;
using UnityEngine.UI;

/// <summary>
/// GetComponent&lt;MoveTween&gt;() in Awake relies on this attribute to find the tween that raises
/// and lowers the whole map.
/// </summary>
[RequireComponent(typeof(MoveTween))]
public class IslandMap : Scrollable
{
    /// <summary>
    /// Raised from OnFolded, once the fold tween of the grid has finished.
    /// </summary>
    public event Action OnClose;
    /// <summary>
    /// Raised at the start of Close, before the fold begins.
    /// </summary>
    public event Action StartedCloseAnimation;
    /// <summary>
    /// Raised from OnUnfoldedMap after input has been unlocked.
    /// </summary>
    public event Action OnMapOpened;

    /// <summary>
    /// Clip name passed to the Animation component in Unfold.
    /// </summary>
    private const string MAP_RISE_ANIMATION_NAME = "Map Rise";

    /// <summary>
    /// Close button sprite shown while the map itself is showing.
    /// </summary>
    private const string CLOSE_BUTTON_X_SPRITE = "Xbtn";
    /// <summary>
    /// Close button sprite shown while the pirate shop is open.
    /// </summary>
    private const string CLOSE_BUTTON_ARROW_SPRITE = "newIsland_map_^_btn";

    /// <summary>
    /// Sprite id given to every second generated decoration.
    /// </summary>
    private const int WAVE_DECORATION_ID = 6;

    #region Exception classes
    /// <summary>
    /// Thrown by GetIslandIndexClosestToCenter and caught in ScrollViewOnIslandClosestToCenter.
    /// </summary>
    private class NoVisibleIslandsException : Exception {}
    #endregion




    #region Inspector Variables
    #region Prefabs
    public IslandMapScrollableItem IslandMapScrollableItem;
    public MapLine[] MapLinePrefabs;
    #endregion

    #region Unity objects
    public Transform IslandContainer;
    public Transform ModelContainer;

    public Transform RightScroll;
    public Transform LeftScroll;
    public Transform Grid;

    public Transform LeftScrollPosition;
    public Transform RightScrollPosition;

    public Transform Ship;

    public MapTitle Title;

    public Transform CloseButtonRibbon;

    /// <summary>
    /// SetContent copies this into _itemWidth and uses it as the horizontal size of every island
    /// slot.
    /// </summary>
    [SerializeField]
    private float _mapItemWidth = 181f;
    [SerializeField]
    private float _mapItemWidthWeb = 220f;

    public tk2dSprite CloseButton;
    public GameObject PositionSprite;

    public Renderer MapEdges;

    public GUIFader Content;
    public GUIFader Decorations;

    public Text CashRateText;

    public PirateKings.GUI.Scrollbar Scrollbar;
    #endregion




    public float ShipAnimationDelay = 1f;
    public float HideTime = 0.8f;
    public float FoldingTime = 0f;
    public float UnfoldDelay = 0.1f;

    public float GridMoveSpeed = 1f;
    public float MapEdgesMoveSpeed = 1f;

    public float VelocitySnappingThreshold = 10f;

    public float PirateBarOffset = 127f;

    public float IslandContainerMoveAmount = -5f;

    [SerializeField]
    private float _itemBufferOverrideWeb = 300f;

    #region Decoration variables
    public tk2dSpriteCollectionData MapDecorationsCollectionData;
    /// <summary>
    /// Read as two ranges rather than a rectangle: x to width is the horizontal step between
    /// decorations, and y to height is their vertical spread.
    /// </summary>
    public Rect DecorationRandomOffset = new Rect(40f, 130f, 60f, 150f);
    public int[] DecorationsWeight;
    #endregion

    /// <summary>
    /// Closed positions and scale are applied in Awake and Reset and are the targets of the fold
    /// tweens.
    /// </summary>
    public Vector3 RightScrollClosedPosition;
    public Vector3 LeftScrollClosedPosition;
    public Vector3 GridClosedScale;

    public Vector3 InitialItemContainerPosition = new Vector3(0f, 0f, -1f);
    public Vector3 ShipOffset = new Vector3(95f, -64f, -2f);
    public Vector3 HiddenPosition = Vector3.zero;
    public Vector3 LoweredPosition = Vector3.zero;
    public Vector3 MapScaleWeb = new Vector3(23, 23, 23);

    public Vector3 CloseButtonPositionWeb = new Vector3(420.8274f, 282.8402f, -6.432861f);

    /// <summary>
    /// One vertical offset per island slot, filled in Awake so that the islands zigzag.
    /// </summary>
    private Vector3[] ItemOffsets;

    public PirateBar PirateBar;
    public OldPirateAvatar OldPirateAvatar;
    public PirateShop PirateShop;

    public Vector3 TitleWebScale = new Vector3(1.3f, 1.3f, 1f);

    public Vector3 TitleWebPosition = new Vector3(0f, 235.1122f, -6f);

    public float RightScrollOffset = 30f;
    public float LeftScrollOffset = 30f;
    public float RightScrollWebOffset = 30f;
    public float LeftScrollWebOffset = 11f;

    public float GridScaleWebAddition = 5f;

    public ParticleSystem CoinToss;
    public float AutoSnapTimeMultiplier = 0.3f;

    public float CoinTossMaxTime = 1.5f;
    public float CoinTossMinTime = 0.3f;

    public float PirateCoinTossTimeDeduction = 0.22f;
    #endregion

    /// <summary>
    /// Filled by SetContent, indexed by island level minus one, with a last slot for the
    /// coming-soon island.
    /// </summary>
    public IslandMapScrollableItem[] IslandMapItems { get; private set; }

    /// <summary>
    /// One-based level of the centred island, so index 0 gives level 1.
    /// </summary>
    public int SelectedIslandLevel
    {
        get
        {
            return _centralItemIndex + 1;
        }
    }




    private bool _isScrolling;
    /// <summary>
    /// Setting the same value again does nothing, so the pre- and post-scroll tasks run only when
    /// the state really changes.
    /// </summary>
    public bool IsScrolling
    {
        get
        {
            return _isScrolling;
        }
        set
        {
            if (_isScrolling == value)
            {
                return;
            }

            _isScrolling = value;

            if (_isScrolling)
            {
                PreScrollingTasks();
            }
            else
            {
                PostScrollingTasks();
            }
        }
    }

    private Material _gridMaterial;
    private Material _mapEdgeMaterial;
    private Vector2 _gridOffset = Vector2.zero;
    private Vector2 _mapEdgeOffset = Vector2.zero;
    /// <summary>
    /// Starting texture offsets, kept so ResetOffsets can restore the x scroll of the grid and the
    /// edges.
    /// </summary>
    private float _initialGridOffsetX;
    private float _initialMapEdgeOffsetX;

    /// <summary>
    /// _gridScrollWidth is the distance between the unfolded scrolls and turns a drag delta into a
    /// texture offset ratio.
    /// </summary>
    private float _rightScrollX;
    private float _leftScrollX;
    private float _scrollWidth;
    private float _islandContainerInitialY;
    private float _gridScrollWidth;
    /// <summary>
    /// Gap between island slots, taken from the item prefab in Awake; one slot step is _itemWidth +
    /// _itemBuffer.
    /// </summary>
    private float _itemBuffer;
    private float _itemWidth;

    /// <summary>
    /// Uniform scale given to each path line in PlacePath.
    /// </summary>
    private float _pathScale = 1;

    private Renderer _leftScrollRenderer;
    private Renderer _gridRenderer;

    private MoveTween _mapMoveTween;

    private MoveTween _rightScrollTween;
    private MoveTween _leftScrollTween;
    private ScaleTween _gridScaleTween;
    private ValueToTween _scrollContentValueTween;
    private ValueToTween _islandContainerValueTween;

    private Transform _transform;
    private Transform _titleTransform;
    private GUIFader _cashRateFader;

    private Vector3 _initialMapPosition;
    private Vector3 _rightScrollUnfoldedPosition;
    private Vector3 _leftScrollUnfoldedPosition;
    private Vector3 _gridUnfoldedScale;

    /// <summary>
    /// Becomes true only at the end of SetContent; Show waits on it and pirate updates are refused
    /// until then.
    /// </summary>
    private bool _isContentSet;
    /// <summary>
    /// Cycles through MapLinePrefabs so consecutive paths use different prefabs.
    /// </summary>
    private int _linePrefabIndex;
    /// <summary>
    /// Zero-based index of the island currently snapped to the centre.
    /// </summary>
    private int _centralItemIndex;
    private bool _playerStateChanged;
    /// <summary>
    /// While true, CanScroll blocks scrolling so the bought pirate's flight is not disturbed.
    /// </summary>
    private bool _isPlayingPurchasePirateAnimation;

    private bool _didGenerateDecorations;
    private int _totalDecoWeight;
    private bool _isShowingShop;
    /// <summary>
    /// Lock taken in Show and released in OnUnfoldedMap.
    /// </summary>
    private InputLockObject _inputLock;
    private UIButton _closeButton;
    #region PRIVATE METHODS
    /// <summary>
    /// Takes effect only for paths placed afterwards, since PlacePath reads _pathScale when it
    /// scales each line.
    /// </summary>
    public void SetPathLinesScale(float scale)
    {
        _pathScale = scale;
    }

    /// <summary>
    /// Stops any running snap tween so it does not fight the finger, and hides the pirate UI and
    /// coins while the map moves.
    /// </summary>
    private void PreScrollingTasks()
    {
        if (!_scrollContentValueTween.IsFinished)
        {
            _scrollContentValueTween.Stop();
        }

        if (IslandCashCollector.Instance.IsEnabled && !IslandCashCollector.Instance.IsLocked)
        {
            HidePirateBar();
            OldPirateAvatar.StopMoving();

            // Stop coin emission.
            SetCoinEmissionActive(false);
        }
    }

    #region Island Snapping Stuff
    /// <summary>
    /// Picks the active island nearest the content's centre and tweens the scroll ratio towards
    /// that island's slot.
    /// </summary>
    private void ScrollViewOnIslandClosestToCenter()
    {
        try
        {
            // If the call throws, the assignment is skipped and _centralItemIndex keeps its last
            // value.
            _centralItemIndex = GetIslandIndexClosestToCenter();
        }
        catch (NoVisibleIslandsException)
        {
            JellyLog.Log("Want to snap scrolling in Island Map view, but no island objects were found", LogLevelType.Warn);
            return;
        }

        // The current x is remapped against MaxDrag and MinDrag to the same 0-to-1 scale as the
        // target, index / (count - 1); with 10 items, index 3 gives 3 / 9 ≈ 0.33 and index 9 gives
        // 1.
        _scrollContentValueTween.Play(ScrollContent.localPosition.x.Remap01(MaxDrag.x, MinDrag.x),
            (_centralItemIndex) / ((float)IslandMapItems.Length - 1),
            0.5f, Easing.EaseType.CubicInOut, 0f, false);
    }
    #endregion

    /// <summary>
    /// Called after the final scrolling touch is received from the last scrollView this script updates.
    /// </summary>
    private void PostScrollingTasks()
    {
        // Snapping runs first so _centralItemIndex already names the new island when the pirate
        // bar is placed.
        ScrollViewOnIslandClosestToCenter();

        if (IslandCashCollector.Instance.IsEnabled && !IslandCashCollector.Instance.IsLocked)
        {
            if (!_isShowingShop)
            {
                ShowPirateBar();
            }
            // The avatar jumps to the edge and then walks towards its target for the newly centred
            // island.
            OldPirateAvatar.TeleportToEdge();
            OldPirateAvatar.MoveToTarget();

            // Restart coin emission.
            SetCoinEmissionActive(true);
        }
    }

    #region Unity lifecycle
    /// <summary>
    /// Caches components, records the unfolded layout, then forces the scrolls and grid into the
    /// closed state so the first Show can animate them open.
    /// </summary>
    private void Awake()
    {
        // Check if all other managers are initialized
        if (!GameManager.Instance.IsInit)
        {
            // When the managers are not ready, every cached field stays unset.
            return;
        }

        _transform = transform;
        _titleTransform = Title.transform;
        _gridRenderer = Grid.GetComponent<Renderer>();
        _gridMaterial = _gridRenderer.material;
        _gridOffset = _gridMaterial.mainTextureOffset;
        _initialGridOffsetX = _gridOffset.x;

        _mapEdgeMaterial = MapEdges.material;
        _mapEdgeOffset = _mapEdgeMaterial.mainTextureOffset;
        _initialMapEdgeOffsetX = _mapEdgeOffset.x;

        _itemBuffer = IslandMapScrollableItem.XBuffer;

        _leftScrollRenderer = LeftScroll.GetComponent<Renderer>();

        _closeButton = CloseButton.gameObject.GetComponent<UIButton>();

        _mapMoveTween = GetComponent<MoveTween>();
        _rightScrollTween = RightScroll.GetComponent<MoveTween>();
        _leftScrollTween = LeftScroll.GetComponent<MoveTween>();
        _gridScaleTween = Grid.GetComponent<ScaleTween>();

        // Unfolded scroll positions keep their own y and z but take x from the marker transforms.
        _rightScrollUnfoldedPosition = RightScroll.position;
        _rightScrollUnfoldedPosition.x = RightScrollPosition.position.x;

        _leftScrollUnfoldedPosition = LeftScroll.position;
        _leftScrollUnfoldedPosition.x = LeftScrollPosition.position.x;

        // The snap handlers below are subscribed only when the cash collector is enabled, so
        // otherwise the tween moves no scroll ratio.
        _scrollContentValueTween = ScrollContent.GetComponent<ValueToTween>();

        if (IslandCashCollector.Instance.IsEnabled)
        {
            _scrollContentValueTween.OnValueChanged += OnContentTweenChanged;
            _scrollContentValueTween.OnTweenComplete += OnSnapTweenComplete;
        }

        _islandContainerValueTween = IslandContainer.GetComponent<ValueToTween>();
        _islandContainerValueTween.OnValueChanged += OnIslandContainerValueTween;
        _islandContainerInitialY = IslandContainer.localPosition.y;

        // Offsets are added after the x is taken from the markers, so they shift only the height.
        _rightScrollUnfoldedPosition.y += RightScrollOffset;
        _leftScrollUnfoldedPosition.y += LeftScrollOffset;

        // Scales the grid's z so its rendered width matches the distance between the unfolded
        // scrolls; a distance of 800 with a current bounds width of 400 and z of 1 gives z = 2.
        var gridScale = Grid.localScale;
        float trueWidth = (_rightScrollUnfoldedPosition.x - _leftScrollUnfoldedPosition.x);
        // Bounds are measured before GridClosedScale is applied below, so they reflect the scale
        // the grid has in the scene.
        gridScale.z = (trueWidth * gridScale.z) / _gridRenderer.bounds.size.x;
        _gridUnfoldedScale = gridScale;

        // MaxWidth and _gridScrollWidth hold the same distance: one is used by visibility and
        // decorations, the other by texture scrolling.
        MaxWidth = Mathf.Abs(_leftScrollUnfoldedPosition.x - _rightScrollUnfoldedPosition.x);
        _gridScrollWidth = Mathf.Abs(_leftScrollUnfoldedPosition.x - _rightScrollUnfoldedPosition.x);

        // Closed state is applied only after every unfolded value has been read from the scene.
        RightScroll.localPosition = RightScrollClosedPosition;
        LeftScroll.localPosition = LeftScrollClosedPosition;
        Grid.localScale = GridClosedScale;

        _initialMapPosition = _transform.localPosition;

        // Index 0 and every even index get +20 on y, odd ones -10, so neighbours alternate high
        // and low.
        ItemOffsets = new Vector3[Island.MaxIslandLevel + 1];
        for (int i = 0; i < Island.MaxIslandLevel + 1; i++)
        {
            ItemOffsets[i] = Vector3.up * ((i % 2 == 0) ? 20 : -10);
        }

        _totalDecoWeight = 0;
        for (int i = 0; i < DecorationsWeight.Length; i++)
        {
            _totalDecoWeight += DecorationsWeight[i];
        }

        // Runs asynchronously; Show and other handlers check _isContentSet before relying on the
        // items.
        StartCoroutine(SetContent());

        IslandManager.Instance.OnReachedNewIsland += OnReachedNewIsland;

        #region Scrollbar
        InitializeScrollbar();
        #endregion

        PirateBar.OnClickedPirateShop += OnPirateShopShow;
        PirateBar.OnHidPirateBar += OnHidePirateBar;
        PirateShop.OnHide += OnPirateShopHide;
        PirateShop.ItemPurchased += OnPirateShopItemPurchased;
        IslandCashCollector.Instance.ClaimGoldSuccess += OnClaimGoldSuccess;

        _cashRateFader = CashRateText.GetComponent<GUIFader>();

        IslandCashCollector.Instance.ReachedMaxGoldCapacity += OnReachedMaxBucketCapacity;

        // Starts centred on the player's current island.
        _centralItemIndex = IslandManager.Instance.PlayerIsland.CurrentLevel - 1;
    }

    /// <summary>
    /// Once the gold bucket is full, pirate visuals are refreshed and coins stop until gold is
    /// claimed.
    /// </summary>
    private void OnReachedMaxBucketCapacity()
    {
        // This event can arrive before SetContent has finished, when there are no items to update
        // yet.
        if (!_isContentSet)
        {
            return;
        }

        UpdatePirateStates();
        SetCoinEmissionActive(false);
    }

    /// <summary>
    /// Claiming gold empties the bucket, so pirates are refreshed and coin emission is restarted.
    /// </summary>
    private void OnClaimGoldSuccess(long amount)
    {
        UpdatePirateStates();
        SetCoinEmissionActive(true);
    }

    /// <summary>
    /// Spawns a pooled pirate at the shop button it was bought from and flies it to its slot on the
    /// centred island.
    /// </summary>
    private void OnPirateShopItemPurchased()
    {
        if (IslandMapItems == null || IslandMapItems.Length == 0)
            return;

        // Cleared in OnBoughtPirateReachedIsland, and blocks scrolling until then.
        _isPlayingPurchasePirateAnimation = true;

        var centralIsland = IslandMapItems[_centralItemIndex];
        var pirate = JellySingletonHolder<MapPiratePool>.Instance.GetPirate();
        // The newest pirate's zero-based slot is one less than the count reported for the centred
        // level.
        int newPirateIndex = IslandCashCollector.Instance.GetPirateAmount(SelectedIslandLevel) - 1;

        pirate.PirateType = (MapPirate.PirateTypes) newPirateIndex;
        pirate.CurrentState = MapPirate.PirateState.Standby;

        // The pirate type, shop button and island slot all share this same index.
        pirate.transform.position = PirateShop.Buttons[newPirateIndex].transform.position;
        pirate.CashTextParticles.Clear();
        pirate.SleepTextParticles.Clear();

        centralIsland.AddPirate(pirate);

        // The container is shifted by IslandContainerMoveAmount while the shop is open;
        // subtracting it here offsets the target by the opposite amount.
        Vector3 targetPosition = centralIsland.PiratePositions[newPirateIndex].position;
        // With the default of -5, the target y ends up 5 higher.
        targetPosition.y -= IslandContainerMoveAmount;

        JellySingletonHolder<PirateBuyAnimation>.Instance.Animate(
            pirate.gameObject,
            targetPosition,
            OnBoughtPirateReachedIsland);

        centralIsland.UpdateCashRateText(false);

        AnalyticsManager.LogPirateBought(SelectedIslandLevel, newPirateIndex + 1,
            Assets.Scripts.Web_Service.CompletedIslandsDataManager.GetUpgradePrice((byte) SelectedIslandLevel, newPirateIndex + 1), 
            Assets.Scripts.Web_Service.CompletedIslandsDataManager.GetRelativeProductionRate((byte) SelectedIslandLevel, newPirateIndex + 1));

        // Emission is skipped while the gold bucket is full.
        if (!IslandCashCollector.Instance.HasMaxGold)
        {
            SetCoinEmissionActive(true);
        }
    }

    /// <summary>
    /// Called by the buy animation when the pirate arrives; the island places it in its slot and a
    /// star flies to the star display.
    /// </summary>
    private void OnBoughtPirateReachedIsland(GameObject boughtPirate)
    {
        var centralIsland = IslandMapItems[_centralItemIndex];

        // Recomputes the same slot index as the purchase handler.
        centralIsland.PlacePirate(IslandCashCollector.Instance.GetPirateAmount(SelectedIslandLevel) - 1);
        centralIsland.UpdatePirateStates();

        Vector3 starWonTransform = GUIManager.Instance.StarWonPS.transform.position;
        GUIManager.Instance.FlyingStar.Play(centralIsland.transform.position + Vector3.back * 5, starWonTransform, true);

        _isPlayingPurchasePirateAnimation = false;
    }

    /// <summary>
    /// Reverses what OnPirateShopShow and ShowPirateBar changed, re-enabling the map collider and
    /// parenting the bar back to the map.
    /// </summary>
    private void OnHidePirateBar()
    {
        GetComponent<Collider>().enabled = true;
        PirateBar.transform.parent = _transform;
    }

    /// <summary>
    /// Drives only the container's y from the value tween used to raise and lower the islands
    /// around the shop.
    /// </summary>
    private void OnIslandContainerValueTween(float currentValue)
    {
        IslandContainer.SetPositionY(currentValue);
    }

    /// <summary>
    /// Starts or stops repeating coin particles for the centred island.
    /// </summary>
    public void SetCoinEmissionActive(bool isEnabled)
    {
        // Cancelling first means repeated calls never stack several repeating invokes.
        CancelInvoke("EmitCoinToss");

        // Coins come only from islands below the player's current level, and never while the
        // bucket is full.
        if (!isEnabled || IslandCashCollector.Instance.HasMaxGold || SelectedIslandLevel >= IslandManager.Instance.PlayerIsland.CurrentLevel)
        {
            return;
        }

        int playerPirateAmount = IslandCashCollector.Instance.GetPirateAmount(SelectedIslandLevel);
        if (playerPirateAmount > 0)
        {
            // Each pirate shortens the interval: with defaults, 3 pirates give 1.5 - 0.66 = 0.84
            // s, and 6 pirates give 0.18, which is clamped up to 0.3 s.
            float coinTossTime = Mathf.Clamp(CoinTossMaxTime - (playerPirateAmount * PirateCoinTossTimeDeduction), CoinTossMinTime, CoinTossMaxTime);
            // EmitCoinToss is invoked by its name, so renaming that method stops the coins.
            InvokeRepeating("EmitCoinToss", coinTossTime, coinTossTime);
        }
    }

    /// <summary>
    /// Undoes OnPirateShopShow: restores the title, fades out the cash rate, shows the avatar and
    /// decorations, and returns the container to its starting y.
    /// </summary>
    private void OnPirateShopHide()
    {
        Title.ChangeText(PirateKingStrings.IslandMap, true);
        _cashRateFader.FadeOut(null, true);

        StartCoroutine(OldPirateAvatar.Show());
        StartCoroutine(Decorations.FadeIn());

        _islandContainerValueTween.Play(IslandContainer.localPosition.y, _islandContainerInitialY, 0.3f, Easing.EaseType.QuadInOut, 0f, true);
        PirateShop.Hide();
        CloseButton.SetSprite(CLOSE_BUTTON_X_SPRITE);

        // The bar is not shown mid-drag; PostScrollingTasks shows it when the drag ends.
        if (!DontShowPirateBar && !IsScrolling)
        {
            ShowPirateBar();
        }

        IslandMapItems[_centralItemIndex].ShowText();

        if (Scrollbar != null)
        {
            Scrollbar.gameObject.SetActive(true);
        }

        _isShowingShop = false;
    }

    public bool DontShowPirateBar { get; set; }

    /// <summary>
    /// Opens the shop for the centred island and hides the map's pirate UI.
    /// </summary>
    private void OnPirateShopShow()
    {
        // Ignored while dragging or while the shop is already up, so a second tap cannot start it
        // twice.
        if (IsScrolling || PirateShop.IsVisible || _isShowingShop)
        {
            return;
        }

        _isShowingShop = true;

        // Disabling the map collider stops the map from receiving touches while the shop is open.
        GetComponent<Collider>().enabled = false;
        var centralIsland = IslandMapItems[_centralItemIndex];

        // OnChangeTitle runs after the title change and fills in the cash-rate text.
        Title.ChangeText(centralIsland.MapIsland.Name, true, OnChangeTitle);
        centralIsland.HideText();

        StartCoroutine(PirateShop.Show(SelectedIslandLevel));
        CloseButton.SetSprite(CLOSE_BUTTON_ARROW_SPRITE);

        HidePirateBar();
        OldPirateAvatar.Hide();
        Decorations.FadeOut();

        if (Scrollbar != null)
        {
            Scrollbar.gameObject.SetActive(false);
        }

        // The shift is relative to the current y; OnPirateShopHide tweens back to the absolute
        // starting y.
        _islandContainerValueTween.Play(IslandContainer.localPosition.y, IslandContainer.localPosition.y + IslandContainerMoveAmount, 0.3f, Easing.EaseType.QuadInOut, 0f, true);
    }

    /// <summary>
    /// Copies the centred island's cash-rate text into the shared label before fading it in.
    /// </summary>
    private void OnChangeTitle()
    {
        CashRateText.text = IslandMapItems[_centralItemIndex].CashRateText.text;
        StartCoroutine(_cashRateFader.FadeIn());
    }

    /// <summary>
    /// Called when the snapping tween is finished.
    /// </summary>
    private void OnSnapTweenComplete()
    {
        // This runs PostScrollingTasks through the setter only if a drag had set IsScrolling to
        // true.
        IsScrolling = false;
    }

    /// <summary>
    /// Feeds the snap tween's 0-to-1 value into the base class so the content follows it.
    /// </summary>
    private void OnContentTweenChanged(float currentValue)
    {
        UpdateScrollRatio(currentValue);
    }

    /// <summary>
    /// A new island reached while the map was inactive is applied by rebuilding the existing items
    /// in place on the next enable.
    /// </summary>
    private void OnEnable()
    {
        if (_playerStateChanged)
        {
            StartCoroutine(SetContent(update: true));
            _playerStateChanged = false;
        }
    }
    #endregion

    /// <summary>
    /// Destroys the scrollbar and clears the reference; the shop handlers check Scrollbar for null
    /// before using it.
    /// </summary>
    private void InitializeScrollbar()
    {
        Destroy(Scrollbar.gameObject);
        Scrollbar = null;
    }

    /// <summary>
    /// Maps the player's level onto 0-to-1 across MaxIslandLevel + 1 slots.
    /// </summary>
    private void ResetScrollRatio()
    {
        Scrollbar.UpdateScrollRatio(IslandManager.Instance.PlayerIsland.CurrentLevel / ((float)Island.MaxIslandLevel + 1));
    }

    #region Events
    /// <summary>
    /// Only flags the change; the rebuild happens in OnEnable.
    /// </summary>
    private void OnReachedNewIsland(int newIslandLevel)
    {
        _playerStateChanged = true;
    }
    #endregion

    /// <summary>
    /// Blocks dragging during the pirate flight and while the shop is visible.
    /// </summary>
    protected override bool CanScroll()
    {
        return !_isPlayingPurchasePirateAnimation && !PirateShop.IsVisible;
    }

    /// <summary>
    /// Scrolls the grid and edge textures in opposite directions in proportion to the drag, then
    /// updates which islands are active.
    /// </summary>
    protected override void OnScrollEnd(Vector3 delta)
    {
        // With a delta of 100 across a width of 800, the ratio is 0.125, so the grid moves 0.125 ×
        // GridMoveSpeed.
        float scrollRatio = delta.x / _gridScrollWidth;

        // The grid offset is stored in a field and written back whole, so its y is kept.
        _gridOffset.x += scrollRatio * GridMoveSpeed;
        _gridMaterial.SetTextureOffset("_MainTex", _gridOffset);

        _mapEdgeOffset.x -= scrollRatio * MapEdgesMoveSpeed;
        _mapEdgeMaterial.SetTextureOffset("_MainTex", _mapEdgeOffset);

        UpdateVisibility();
    }

    /// <summary>
    /// Loads the island data and lays out every island item; with update set it reuses the existing
    /// items and only repopulates and repositions them.
    /// </summary>
    private IEnumerator SetContent(bool update = false)
    {
        // Content starts at its initial position, so the player's island, placed at x = 0, is the
        // one in view.
        ScrollContent.localPosition = InitialItemContainerPosition;

        MapIslandsBundlePackage mapIslandsPackage = null;

        // Waits for the resource manager's callback to supply the package before anything is
        // built.
        yield return StartCoroutine(JellyServiceLocator.ResourceManager.GetMapIslands((mapIslandsPackageResult) => { mapIslandsPackage = mapIslandsPackageResult;  }));
        // On failure the coroutine ends with _isContentSet still false.
        if (mapIslandsPackage == null)
        {
            Debugger.Log("Loaded null map islands sprite collection data!", Debugger.LogLevelType.Error);
            yield break;
        }

        // Set up all island's data.
        MapIsland[] mapIslands = new MapIsland[Island.MaxIslandLevel + 1];
        // One slot per level plus one; the last slot is always the coming-soon entry.
        for (int i = 0; i < mapIslands.Length; i++)
        {
            int islandLevel = i + 1;
            if (i == mapIslands.Length - 1)
            {
                mapIslands[i] = new MapIsland(PirateKingStrings.ComingSoon, MapIsland.MapIslandType.ComingSoon, islandLevel);
            }
            else
            {
                // Island names come from the package in slot order, and levels up to the player's
                // island object level are marked completed.
                mapIslands[i] = new MapIsland(mapIslandsPackage.IslandNames.Names[i], 
                    islandLevel <= IslandManager.Instance.PlayerIsland.IslandObject.Level ? MapIsland.MapIslandType.Completed : MapIsland.MapIslandType.Uncompleted, islandLevel);
            }
        }

        // Initialize all island meshes (if needed).
        if (!update)
        {
            // Update mode expects this array to exist already from an earlier run.
            IslandMapItems = new IslandMapScrollableItem[mapIslands.Length];
        }

        // Show all islands and calculate/save their offsets for snapping.
        int currentIslandIndex = IslandManager.Instance.PlayerIsland.IslandObject.Level - 1;
        // Restarting the prefab cycle keeps the path look the same across rebuilds.
        _linePrefabIndex = 0;
        for (int i = 0; i < IslandMapItems.Length; i++)
        {
            IslandMapScrollableItem item;
            if (update)
            {
                item = IslandMapItems[i];
            }
            else
            {
                // Only new items get the package atlas and are parented under IslandContainer.
                item = Instantiate(IslandMapScrollableItem, Vector3.zero, Quaternion.identity);
                item.SetAtlas(mapIslandsPackage.SpriteCollectionData);
                item.transform.parent = IslandContainer;
                IslandMapItems[i] = item;
            }

            item.Populate(i, mapIslands[i]);

            // Set inside the loop, but the drag limits below use the same value.
            _itemWidth = _mapItemWidth;
            // Placement depends only on the level and the index, so it gives the same result in
            // update mode.
            PlaceItem(i, item);

            // Check for unlocked islands and no path.
            if (i < currentIslandIndex && IslandMapItems[i].Line == null)
            {
                // Adds a path only from islands before the player's current one, and only once per
                // island, since Line is checked first.
                PlacePath(i);
            }

            // Show generated pirates of this island
            if (IslandCashCollector.Instance.IsEnabled &&
                item.MapIsland.Level < IslandManager.Instance.PlayerIsland.CurrentLevel)
            {
                // Only islands below the player's current level show a cash rate.
                item.UpdateCashRateText(false);
            }
        }

        // Drag limits measured in slot steps S: with 10 items and the player on index 2, MaxDrag.x
        // = 2S and MinDrag.x = -7S, reaching the first and last islands.
        MaxDrag.x = Mathf.Abs(currentIslandIndex * (_itemWidth + _itemBuffer));
        MinDrag.x = -((IslandMapItems.Length - (currentIslandIndex + 1)) * (_itemWidth + _itemBuffer));

        // Marks the player's island: the position sprite sits at its sprite height one unit in
        // front, and the ship at ShipOffset from it.
        IslandMapScrollableItem currentIsland = IslandMapItems[currentIslandIndex];

        var spritePosition = currentIsland.transform.localPosition;

        Vector3 shipPosition = spritePosition;
        var bounds = currentIsland.Sprite.GetBounds();
        // y is replaced by the sprite height rather than added to the island's y.
        spritePosition.y = bounds.size.y;
        spritePosition.z -= 1;

        PositionSprite.transform.localPosition = spritePosition;

        // Uses the island position saved before y and z were changed.
        Ship.localPosition = shipPosition + ShipOffset;

        // Runs once only, guarded inside, so rebuilds keep the same decorations.
        GenerateDynamicDecorations();

        _isContentSet = true;
    }

    /// <summary>
    /// Scatters three decorations per island along a row, alternating a random weighted sprite
    /// raised above the line with a wave sprite dropped below it.
    /// </summary>
    private void GenerateDynamicDecorations()
    {
        // The guard keeps repeated SetContent runs from adding duplicates.
        if (_didGenerateDecorations)
        {
            return;
        }

        _didGenerateDecorations = true;

        var nextPosition = Vector3.zero;
        bool isFirst = true;
        int decorationSpriteId = -1;
        // Decorations go on the tk2d layer so they render with the other sprites.
        int tk2dLayer = LayerMask.NameToLayer("tk2d");
        // Loops over MaxIslandLevel islands, one fewer than the item count, so the coming-soon
        // slot gets none.
        for (int i = 0; i < Island.MaxIslandLevel; i++)
        {
            var islandOffset = ItemOffsets[i];

            // isFirst flips on every decoration across the whole loop, not per island; with three
            // per island the starting type alternates between islands.
            for (int j = 0; j < 3; j++)
            {
                GameObject deco = new GameObject("Decoration " + i * 3 + j + 1);
                deco.transform.parent = Decorations.transform;
                deco.layer = tk2dLayer;
                // Raised decorations move up 0.75 × a random value and waves move down 1.2 × a
                // random value, both drawn between the rect's y and height, plus the island's
                // zigzag offset.
                deco.transform.localPosition = nextPosition + ((isFirst) ? Vector3.up * 0.75f : Vector3.down * 1.2f) *
                    UnityEngine.Random.Range(DecorationRandomOffset.y, DecorationRandomOffset.height) + islandOffset;

                tk2dSprite decoSprite = deco.AddComponent<tk2dSprite>();

                // Passing the last id keeps two raised decorations in a row from repeating a
                // sprite.
                decorationSpriteId = (isFirst) ? GetRandomDecoration(decorationSpriteId) : WAVE_DECORATION_ID;
                decoSprite.SetSprite(MapDecorationsCollectionData, decorationSpriteId);

                // Advances by a random step between the rect's x and width, 40 to 60 by default.
                nextPosition += Vector3.right * UnityEngine.Random.Range(DecorationRandomOffset.x, DecorationRandomOffset.width);

                // Raised decorations and waves alternate one after the other.
                isFirst = !isFirst;
            }
        }

        // The decoration root starts a quarter of MaxWidth left of the first island and one unit
        // further back in z.
        var firstIsland = IslandMapItems[0];
        Vector3 decoPosition = firstIsland.transform.localPosition + MaxWidth * Vector3.left * 0.25f;
        decoPosition.z += 1;
        Decorations.transform.localPosition = decoPosition;
    }

    /// <summary>
    /// Weighted pick that skips the last id used. With weights [5, 3, 2] and a roll of 6: index 0
    /// fails and leaves 1, and index 1 wins; if 1 was the last id, 1 - 3 = -2 and index 2 wins.
    /// </summary>
    private int GetRandomDecoration(int lastDecorationUsed)
    {
        // Rolls in 0 to total weight minus one, since the int Range excludes its upper bound.
        int randomNumber = UnityEngine.Random.Range(0, _totalDecoWeight);
        for (int i = 0; i < DecorationsWeight.Length; i++)
        {
            // The roll is still reduced when the skipped id would have matched, so the pick moves
            // to a later entry.
            if (randomNumber < DecorationsWeight[i] && i != lastDecorationUsed)
            {
                return i;
            }

            randomNumber -= DecorationsWeight[i];
        }

        // Returned when no entry matched, for example when only the excluded id could have been
        // picked.
        return 3;
    }

    /// <summary>
    /// Places the given item in an determined position based on the given index and using the previous item as a reference.
    /// </summary>
    /// <param name="index">The index of the given item.</param>
    /// <param name="item">Item to arrange.</param>
    private void PlaceItem(int index, IslandMapScrollableItem item)
    {
        // Positions each island relative to the player's island, which sits at x = 0.
        if (item == null)
        {
            return;
        }

        var offset = Vector3.zero;
        // With player level 3 and an item at level 5 the x is 2 slot steps to the right; level 1
        // gives 2 steps to the left.
        if (item.MapIsland.Level > IslandManager.Instance.PlayerIsland.IslandObject.Level)
        {
            offset += Vector3.right *
                        (_itemWidth + _itemBuffer) * (item.MapIsland.Level - IslandManager.Instance.PlayerIsland.IslandObject.Level);
        }
        else if (item.MapIsland.Level < IslandManager.Instance.PlayerIsland.IslandObject.Level)
        {
            offset -= Vector3.right *
                        (_itemWidth + _itemBuffer) * (IslandManager.Instance.PlayerIsland.IslandObject.Level - item.MapIsland.Level);
        }

        // Places items two units toward the camera, in front of the container.
        offset.z += -2;

        // Adds the zigzag height for this slot.
        offset += ItemOffsets[index];

        item.transform.localPosition = offset;
    }

    /// <summary>
    /// Pops the pirate life bar with the info of the current shown island.
    /// </summary>
    public void ShowPirateBar()
    {
        // Puts the pirate bar above the centred island and shows it for that island's level.
        if (IslandMapItems == null || IslandMapItems.Length == 0)
        {
            return;
        }

        // Guards against a stale index when the item array is shorter.
        bool isCentralItemIndexInBounds = _centralItemIndex < IslandMapItems.Length;
        if (!isCentralItemIndexInBounds)
        {
            JellyLog.Log("[IslandMap] Wanted to show pirate bar, but the _centralItemIndex is out of range", LogLevelType.Log);
            return;
        }

        var centralIsland = IslandMapItems[_centralItemIndex];

        // No bar is shown for the player's current island or any later one.
        if (centralIsland.MapIsland.Level >= IslandManager.Instance.PlayerIsland.CurrentLevel)
        {
            return;
        }

        // Parenting to the island makes the bar move with it; OnHidePirateBar and Reset parent it
        // back.
        PirateBar.transform.parent = centralIsland.transform;
        Vector3 position = centralIsland.transform.position;
        position.y += PirateBarOffset;
        position.z -= 4;
        PirateBar.transform.position = position;

        StartCoroutine(PirateBar.Show(centralIsland.MapIsland.Level));
    }

    /// <summary>
    /// Hides the pirate life bar.
    /// </summary>
    public void HidePirateBar(bool instant = false)
    {
        PirateBar.Hide(instant);
    }

    /// <summary>
    /// Places the next line path for next island.
    /// </summary>
    /// <param name="islandIndex"> Index of the island the path starts from. </param>
    private void PlacePath(int islandIndex)
    {
        // Wraps the prefab cycle back to the first prefab.
        if (_linePrefabIndex >= MapLinePrefabs.Length)
        {
            _linePrefabIndex = 0;
        }

        MapLine mapLine = Instantiate(MapLinePrefabs[_linePrefabIndex]);
        Transform lineTransform = mapLine.transform;

        var centralIsland = IslandMapItems[islandIndex];
        lineTransform.parent = centralIsland.transform;
        // Starts the line half an item width right of the island's origin, plus the prefab's own
        // offset.
        lineTransform.localPosition = mapLine.PositionOffset + Vector3.right * (_itemWidth * 0.5f);

        var lineRotation = Vector3.zero;
        lineRotation.z = ItemOffsets[islandIndex + 1].y > ItemOffsets[islandIndex].y ? 14 : -14;
        mapLine.transform.localEulerAngles = lineRotation + mapLine.RotationOffset;
        // Lines take the current _pathScale from SetPathLinesScale.
        mapLine.transform.localScale = Vector3.one * _pathScale;

        // Storing the line lets SetContent skip islands that already have a path on later runs.
        centralIsland.Line = mapLine;

        _linePrefabIndex++;
    }

    /// <summary>
    /// Enables only the islands which are close to the scroll's position.
    /// Optimizes performance.
    /// </summary>
    private void UpdateVisibility()
    {
        // Keeps active only the islands near the view and adds or clears their pirates to match.
        if (IslandMapItems == null)
        {
            return;
        }

        // Converts the content x into a distance along the row counted from the first island,
        // since the player's island sits at x = 0.
        var scrollPosition = -ScrollContent.localPosition.x + (_itemWidth + _itemBuffer) * IslandManager.Instance.PlayerIsland.IslandObject.Level;

        float accumulatedWidth = 0;
        // Half the left scroll's width plus one slot, used to widen the window on the far side.
        float centerWidth = _leftScrollRenderer.bounds.extents.x + _itemWidth + _itemBuffer;

        for (int i = 0; i < IslandMapItems.Length; i++)
        {
            accumulatedWidth += _itemWidth;

            var island = IslandMapItems[i];
            // Active when the slot's running right edge is no more than 2.8 slots behind the view
            // position and, measured beyond centerWidth and scaled by 8, still within MaxWidth.
            if (scrollPosition < accumulatedWidth + (_itemWidth + _itemBuffer) * 2.8f && MaxWidth > (accumulatedWidth - scrollPosition - centerWidth) * 8)
            {
                island.gameObject.SetActive(true);

                // Pirates are created only when an island becomes visible, and only for islands
                // below the player's current level.
                if (!island.HasPirates && IslandCashCollector.Instance.IsEnabled && island.MapIsland.Level < IslandManager.Instance.PlayerIsland.CurrentLevel)
                {
                    int pirateAmount = IslandCashCollector.Instance.GetPirateAmount(island.MapIsland.Level);
                    island.SetPirates(pirateAmount);
                }
            }
            else
            {
                island.gameObject.SetActive(false);

                // Hidden islands drop their pirates so only visible islands hold them.
                if (island.HasPirates && IslandCashCollector.Instance.IsEnabled)
                {
                    island.ClearPirates();
                }
            }

            // The gap is added after the test, so each slot's right edge is compared without it.
            accumulatedWidth += _itemBuffer;
        }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Refreshes pirate states only on active islands that have pirates, and refuses to run before
    /// the content is built.
    /// </summary>
    public void UpdatePirateStates()
    {
        if (!_isContentSet || IslandMapItems == null || IslandMapItems.Length == 0)
        {
            Debugger.Log("Error: Tried to update pirate states before map initialization!", Debugger.LogLevelType.Error);
            return;
        }

        for (int i = 0; i < IslandMapItems.Length; i++)
        {
            var island = IslandMapItems[i];
            if (island.gameObject.activeSelf && island.HasPirates)
            {
                island.UpdatePirateStates();
            }
        }
    }

    /// <summary>
    /// Called by InvokeRepeating from SetCoinEmissionActive, emitting one particle each time.
    /// </summary>
    private void EmitCoinToss()
    {
        if (CoinToss == null)
        {
            return;
        }

        CoinToss.Emit(1);
    }

    #region Reveal stuff
    /// <summary>
    /// Second step of closing, after the content fade: it plays the close sound and tweens both
    /// scrolls and the grid to their closed state.
    /// </summary>
    private void OnContentFadeOut()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ScrollClose);

        _rightScrollTween.Play(RightScrollClosedPosition, FoldingTime, Easing.EaseType.BackIn, 0f, true);
        _leftScrollTween.Play(LeftScrollClosedPosition, FoldingTime, Easing.EaseType.BackIn, 0f, true);
        // The grid tween's completion ends the fold, since all three tweens share FoldingTime.
        _gridScaleTween.OnTweenComplete = OnFolded;
        _gridScaleTween.Play(GridClosedScale, FoldingTime, Easing.EaseType.BackIn, 0f, true);
    }

    /// <summary>
    /// Clears any coins still in flight before announcing the close.
    /// </summary>
    private void OnFolded()
    {
        CoinToss.Clear(true);

        if (OnClose != null)
        {
            OnClose();
        }
    }

    /// <summary>
    /// Closing starts by fading the content out; OnContentFadeOut continues the chain.
    /// </summary>
    private void Fold()
    {
        Content.FadeOut(OnContentFadeOut);
    }

    /// <summary>
    /// Plays the rise animation and tweens the scrolls and grid to the unfolded layout measured in
    /// Awake, after UnfoldDelay.
    /// </summary>
    private void Unfold()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ScrollOpen);

        // Map rise
        _gridScaleTween.OnTweenComplete = OnUnfoldedMap;
        // The completion handler is assigned just above, before the grid tween starts, so
        // OnUnfoldedMap fires when the grid finishes opening.
        GetComponent<Animation>().Play(MAP_RISE_ANIMATION_NAME);
        _rightScrollTween.Play(_rightScrollUnfoldedPosition, FoldingTime, Easing.EaseType.BackOut, UnfoldDelay, false);
        _leftScrollTween.Play(_leftScrollUnfoldedPosition, FoldingTime, Easing.EaseType.BackOut, UnfoldDelay, false);
        _gridScaleTween.Play(_gridUnfoldedScale, FoldingTime, Easing.EaseType.BackOut, UnfoldDelay, true);
    }

    /// <summary>
    /// Finishes opening: updates visible islands, fades in content, shows or hides the avatar,
    /// unlocks input, and enables the close button.
    /// </summary>
    private void OnUnfoldedMap()
    {
        UpdateVisibility();

        StartCoroutine(Content.FadeIn(OnContentFadedIn));

        if (IslandCashCollector.Instance.IsEnabled && !IslandCashCollector.Instance.IsLocked)
        {
            StartCoroutine(OldPirateAvatar.Show());
        }
        else
        {
            if (OldPirateAvatar.gameObject.activeSelf)
            {
                OldPirateAvatar.InstantHide();
            }
            else
            {
                OldPirateAvatar.gameObject.SetActive(false);
            }
        }

        // Releases the lock taken in Show, so Show must have run first.
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);

        OnMapOpened.SafeInvoke();

        EnableCloseButton();
    }

    /// <summary>
    /// Pirates are refreshed only after the content fade, once islands are visible.
    /// </summary>
    private void OnContentFadedIn()
    {
        UpdatePirateStates();
    }
    #endregion
    #endregion

    #region Touch stuff
    /// <summary>
    /// A new touch stops the snap tween so the drag starts from where the content is.
    /// </summary>
    public override void OnTouch()
    {
        // Stopped before the base handler runs.
        _scrollContentValueTween.Stop();

        base.OnTouch();
    }

    /// <summary>
    /// Gets the island index which is closest to the middle of the view.
    /// Loops through all islands, looking for those that are currently active and calculates the distance from the content's x position to the islands position.
    /// </summary>
    /// <returns>The island index closest to center.</returns>
    private int GetIslandIndexClosestToCenter()
    {
        // Compares world x distances between each active island and the Content transform and
        // keeps the smallest.
        int? indexClosestToCenter = null;
        // Set for any non-empty array, so the exception below is thrown only when no island is
        // active.
        var isAtLeastOneIslandLoaded = false;
        for (int i = 0; i < IslandMapItems.Length; i++)
        {
            isAtLeastOneIslandLoaded = true;

            var islandItem = IslandMapItems[i];
            // Inactive islands are skipped, so only islands kept by UpdateVisibility can be
            // chosen.
            if (!islandItem.gameObject.activeInHierarchy)
            {
                continue;
            }

            if (indexClosestToCenter == null)
            {
                indexClosestToCenter = i;
            }

            // With equal distances the earlier index wins, since only a strictly smaller one
            // replaces it.
            var currentOffset = Mathf.Abs(islandItem.transform.position.x - 
                Content.transform.position.x);

            var smallestOffset = Mathf.Abs(IslandMapItems[indexClosestToCenter.Value].transform.position.x - 
                Content.transform.position.x);

            if (currentOffset < smallestOffset)
            {
                indexClosestToCenter = i;
            }
        }

        // Throws rather than returning an index that no active island backs.
        if (!isAtLeastOneIslandLoaded || indexClosestToCenter == null)
        {
            throw new NoVisibleIslandsException();
        }

        return indexClosestToCenter.Value;
    }

    /// <summary>
    /// Marks a drag while movement is large, and ends the scroll once inertia drops below
    /// VelocitySnappingThreshold.
    /// </summary>
    public override void UpdateScroll(Vector2 scrollDelta, bool cancelVelocity = true)
    {
        base.UpdateScroll(scrollDelta, cancelVelocity);

        // Is still dragging => set scrolling active
        if (LastScrollDelta.magnitude > 1)
        {
            // Through the setter this stops the snap tween and hides the pirate UI on the first
            // large delta.
            IsScrolling = true;
        }
        // Has ended dragging => set to not scrolling
        else if (IslandCashCollector.Instance.IsEnabled && ScrollVelocityOn && LastScrollDelta.magnitude < VelocitySnappingThreshold)
        {
            // Clearing velocity here keeps this branch from running again on later updates.
            LastScrollDelta = Vector2.zero;
            ScrollVelocityOn = false;
            PostScrollingTasks();
        }
    }
    #endregion

    /// <summary>
    /// Snaps to the island given the island index.
    /// </summary>
    /// <param name="islandIndex">Island index.</param>
    public void SnapToIsland(int islandIndex, float time, Easing.EaseType ease)
    {
        // islandIndex is a one-based level from 1 to the item count; other values are logged and
        // ignored.
        if (islandIndex < 1 || islandIndex > IslandMapItems.Length)
        {
            Debugger.Log("Tried to snap to an out of index island!");
            return;
        }

        // Converted to the zero-based index used by IslandMapItems.
        islandIndex--;
        _centralItemIndex = islandIndex;
        IsScrolling = true;

        // Assignment replaces the completion handler added in Awake, so later snap completions on
        // this tween call OnManualSnapComplete.
        _scrollContentValueTween.OnTweenComplete = OnManualSnapComplete;
        // Same ratio mapping as the automatic snap, but with a time and easing from the caller.
        _scrollContentValueTween.Play(ScrollContent.localPosition.x.Remap01(MaxDrag.x, MinDrag.x),
            (islandIndex) / ((float)IslandMapItems.Length - 1),
            time, ease, 0f, false);
    }

    /// <summary>
    /// Ends a snap started by SnapToIsland, clearing the scroll state and showing the bar unless
    /// the shop is open.
    /// </summary>
    private void OnManualSnapComplete()
    {
        _mapMoveTween.OnTweenComplete = OnSnapTweenComplete;
        IsScrolling = false;

        if (!_isShowingShop)
        {
            ShowPirateBar();
        }
    }

    /// <summary>
    /// Opens the map: locks input, starts the wheel transition, waits for content, then unfolds.
    /// </summary>
    public IEnumerator Show()
    {
        // The lock stays in place until OnUnfoldedMap releases it.
        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "IslandsMap.Show", false));

        StartCoroutine(JellySingletonHolder<TransitionManager>.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
        // Polls once per frame until SetContent has finished.
        while (!_isContentSet)
        {
            yield return new WaitForEndOfFrame();
        }

        Unfold();
    }

    /// <summary>
    /// Moves the whole map to LoweredPosition over HideTime.
    /// </summary>
    public void LowerMap()
    {
        // Clearing the handler keeps an earlier callback from firing when this tween ends.
        _mapMoveTween.OnTweenComplete = null;
        _mapMoveTween.Play(LoweredPosition, HideTime, Easing.EaseType.CubicInOut, 0f, true);
    }

    /// <summary>
    /// Stops coins, announces the close, starts the fold, and disables the close button until the
    /// next unfold.
    /// </summary>
    public void Close()
    {
        SetCoinEmissionActive(false);

        if (StartedCloseAnimation != null)
        {
            StartedCloseAnimation();
        }

        // Fold only starts the fade; OnClose is raised later from OnFolded.
        Fold();
        // EnableCloseButton in OnUnfoldedMap turns it back on.
        DisableCloseButton();
    }

    private void DisableCloseButton()
    {
        _closeButton.Disabled = true;
    }

    private void EnableCloseButton()
    {
        _closeButton.Disabled = false;
    }

    /// <summary>
    /// Stores both offsets and writes them to the _MainTex offset of the grid and edge materials.
    /// </summary>
    private void SetOffsets(Vector2 gridOffset, Vector2 mapEdgeOffset)
    {
        _gridOffset = gridOffset;
        _gridMaterial.SetTextureOffset("_MainTex", _gridOffset);

        _mapEdgeOffset = mapEdgeOffset;
        _mapEdgeMaterial.SetTextureOffset("_MainTex", _mapEdgeOffset);
    }

    /// <summary>
    /// Puts the map back into its closed, unscrolled state at once, without tweens.
    /// </summary>
    public void Reset()
    {
        ScrollContent.localPosition = InitialItemContainerPosition;
        RightScroll.localPosition = RightScrollClosedPosition;
        LeftScroll.localPosition = LeftScrollClosedPosition;
        Grid.localScale = GridClosedScale;
        _transform.localPosition = _initialMapPosition;
        ResetOffsets();

        Content.Hide();

        // The bar may still be parented to an island from ShowPirateBar, so it is returned to the
        // map and hidden.
        PirateBar.transform.parent = _transform;
        PirateBar.gameObject.SetActive(false);

        Title.ChangeText(PirateKingStrings.IslandMap, false);
        Title.ResetTransparency();
    }

    /// <summary>
    /// Restores only the x of each texture offset and keeps its y.
    /// </summary>
    private void ResetOffsets()
    {
        _gridOffset.x = _initialGridOffsetX;
        _mapEdgeOffset.x = _initialMapEdgeOffsetX;
        SetOffsets(_gridOffset, _mapEdgeOffset);
    }
}
