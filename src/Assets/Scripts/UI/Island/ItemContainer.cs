/*
 * Shows one island item slot and runs its build and repair flow. SetItem picks a sprite name from
 * the item type prefix and level, sets the state, and places the slot from an ItemPosition.
 * SetState then switches the sprite, debris, smoke and repair button on or off. Initialize runs
 * lazily on the first SetItem or SetLocalTransform call. TryBuild locks input and sends a repair
 * or upgrade request. OnBuildResponse unlocks input and, when the purchase is accepted, starts the
 * Build coroutine, which ends by calling SetItem with forced set. While a purchase is pending,
 * _isBuy makes any non-forced SetItem a no-op, so a refresh cannot overwrite the slot
 * mid-animation.
 */
using System;
using System.Collections;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils;
using PirateKings.Input;
using PirateKings.Utils;
using UnityEngine;

public class ItemContainer : ItemContainerBase
{
    #region Fields and Properties

    public RepairButton RepairButton;
    public UIButton AttackButton;
    public bool Constructable;
    public IslandItem Item;
    public BuildingAnimation BuildingAnimationPrefab;
    public NewItemShine NewItemShinePrefab;
    public Island Island;

    [SerializeField]
    private float RepairButtonMinInchHeightFromNameDisplay = 0.6f;
    [SerializeField]
    private float RepairButtonMinDistanceFromNameDisplayToAdjust = 100f;
    /// <summary>
    /// Cached by Initialize; null until then, so SetSmokeTransform returns early before
    /// initialization.
    /// </summary>
    private Transform _transform;
    private Debris _debris;
    private string _itemTypePrefix;
    private ParticleSystem _smoke;
    private bool _smokeScaleSet;
    private NewItemShine _newItemShine;
    /// <summary>
    /// Set by TryBuild and read later by OnBuildResponse and Build to choose repair or upgrade
    /// wording, animation and shine.
    /// </summary>
    private bool _isRepair;
    /// <summary>
    /// True from TryBuild until the purchase is rejected or Build's forced SetItem call clears it.
    /// </summary>
    private bool _isBuy;
    private bool _initialized;
    /// <summary>
    /// Taken from the latest ItemPosition.HasDebris; Damaged and Destroyed states show debris only
    /// when this is true.
    /// </summary>
    private bool _showsDebris;

    /// <summary>
    /// Static, so every container shares these three prefabs. They are loaded once, by the first
    /// Initialize call that finds the my-island prefab null.
    /// </summary>
    private static ParticleSystem _myIslandSmokePrefab;
    private static ParticleSystem _viewIslandSmokePrefab;
    private static ParticleSystem _stealIslandSmokePrefab;

    /// <summary>
    /// Held from TryBuild until OnBuildResponse releases it, so input stays blocked for the whole
    /// server round trip.
    /// </summary>
    private InputLockObject _inputlock;

    public ItemState CurrentState { get; private set; }
    public BuildingAnimation BuildingAnimation { get; private set; }
    /// <summary>
    /// Looked up again on each access; null when there is no Sprite or it has no ShipMovement
    /// component.
    /// </summary>
    private ShipMovement ShipMovement
    {
        get
        {
            return Sprite == null ? null : Sprite.GetComponent<ShipMovement>();
        }
    }

    public int Level
    {
        get
        {
            return Item.Level;
        }
    }

    /// <summary>
    /// The getter reads only x. The setter treats 0 as 1 and forces y positive, so a negative value
    /// flips only horizontally: -0.8 gives x = -0.8 and y = 0.8.
    /// </summary>
    public float Scale
    {
        get
        {
            return Sprite.scale.x;
        }
        set
        {
            if (value == 0.0f)
                value = 1.0f;
            Vector3 newScale = Sprite.scale;
            newScale.x = value;
            newScale.y = Mathf.Abs(value); // for animals, some scales are negative to flip them
            Sprite.scale = newScale;
        }
    }

    /// <summary>
    /// Sprite position plus 1.2 times the sprite's half-height along this container's up axis, i.e.
    /// a little above the sprite's centre.
    /// </summary>
    public Vector3 MidPoint
    {
        get
        {
            return Sprite.transform.position + Sprite.GetBounds().extents.y * 1.2f * this.transform.up;
        }
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Idempotent: the _initialized flag makes repeated calls return at once, so SetItem and
    /// SetLocalTransform can both call it safely.
    /// </summary>
    private void Initialize()
    {
        if (_initialized)
            return;

        if (_myIslandSmokePrefab == null)
        {
            _myIslandSmokePrefab = ResourceManager.LoadParticleSystem(Island.IslandType.MyIsland);
            _viewIslandSmokePrefab = ResourceManager.LoadParticleSystem(Island.IslandType.ViewIsland);
            _stealIslandSmokePrefab = ResourceManager.LoadParticleSystem(Island.IslandType.StealIsland);
        }

        _initialized = true;

        _transform = this.transform;
        SetPrefix();
        CurrentState = ItemState.Empty;

        // Zeroing the sprite's local transform lets the shine and the build animation reuse the
        // sprite's local position as the slot's origin.
        Sprite.transform.localPosition = Vector3.zero;
        Sprite.transform.localEulerAngles = Vector3.zero;
        // Only constructable slots subscribe to repair clicks and transitions and get a build
        // animation and shine. TryBuild refuses other slots, so Build never runs without these
        // objects.
        if (Constructable)
        {
            if (RepairButton != null)
                RepairButton.PressedRepairButton += OnClickedRepairButton;
            TransitionManager.Instance.Transitioned += OnTransitioned;

            BuildingAnimation = (BuildingAnimation)Instantiate(BuildingAnimationPrefab);
            BuildingAnimation.transform.parent = _transform;
            if (ItemType == IslandItemType.Ships)
                BuildingAnimation.transform.localScale *= 0.7f;

            _newItemShine = (NewItemShine)Instantiate(NewItemShinePrefab);
            _newItemShine.transform.parent = _transform;
            _newItemShine.transform.localPosition = Sprite.transform.localPosition;
        }

        // Debris is created for every slot, constructable or not, because SetItemVisibility always
        // toggles it.
        if (_debris == null)
        {
            _debris = (Debris)Instantiate(IslandManager.Instance.ItemDebrisPrefab);
            _debris.transform.parent = _transform;
        }
    }

    #endregion

    #region State

    /// <summary>
    /// Intact shows only the sprite. Damaged adds smoke and, if allowed, debris. Destroyed shows at
    /// most debris and hides the repair button. Empty hides everything.
    /// </summary>
    public void SetState(ItemState newState)
    {
        CurrentState = newState;

        switch (CurrentState)
        {
            case ItemState.Intact:
                SetItemVisibility(true, false, false);
                break;
            case ItemState.Damaged:
                SetItemVisibility(true, _showsDebris, true);
                break;
            case ItemState.Destroyed:
                SetItemVisibility(false, _showsDebris, false);
                SetRepairButton(false);
                break;
            case ItemState.Empty:
                SetItemVisibility(false, false, false);
                break;
        }
    }

    /// <summary>
    /// The container stays active when only debris is visible. _smoke must already exist, so
    /// SetItem has to run before this.
    /// </summary>
    private void SetItemVisibility(bool isVisible, bool isDebrisVisible, bool isSmokeVisible)
    {
        gameObject.SetActive(isVisible || isDebrisVisible);
        Sprite.gameObject.SetActive(isVisible);
        _debris.gameObject.SetActive(isDebrisVisible);
        _smoke.gameObject.SetActive(isSmokeVisible);
    }

    /// <summary>
    /// Repositions the button before toggling it, so a shown button matches the sprite's current
    /// bounds.
    /// </summary>
    private void SetRepairButton(bool isEnable)
    {
        if (RepairButton == null)
            return;

        PlaceRepairButton();
        RepairButton.gameObject.SetActive(isEnable);
    }

    #endregion

    #region Transform

    private void PlaceDebris()
    {
        _debris.SetPosition(Island.transform.localScale.y);
    }

    public void PlaceBuildAnimation()
    {
        if (BuildingAnimation == null)
            return;

        BuildingAnimation.transform.localPosition = Sprite.transform.localPosition;
    }

    /// <summary>
    /// Puts the smoke 10% of the sprite's half-height along up and 2 units forward on z, with a
    /// world rotation taken from IslandManager.
    /// </summary>
    public void SetSmokeTransform(Island.IslandType islandType)
    {
        if (Sprite == null || _transform == null || IslandManager.Instance == null)
            return;

        Vector3 localPositon = Vector3.zero + Sprite.GetBounds().extents.y * _transform.up * 0.1f;
        localPositon.z += 2;

        _smoke.transform.localPosition = localPositon;
        _smoke.transform.eulerAngles = IslandManager.Instance.SmokeRotation;
    }

    #endregion

    #region Item

    /// <summary>
    /// Initialize runs and _showsDebris is updated even when a pending purchase then makes this
    /// call return without changes.
    /// </summary>
    public void SetItem(IslandItem item, Island.IslandType islandType, ItemPosition position, bool forced = false)
    {
        Initialize();

        _showsDebris = position.HasDebris;

        if (_isBuy && !forced)
            return;

        _isBuy = false;
        Item = item;

        // Smoke is created only once. The island type of the first call picks the prefab; View and
        // Attack islands share one, and any other type throws.
        if (_smoke == null)
        {
            ParticleSystem prefab;

            switch (islandType)
            {
                case Island.IslandType.MyIsland:
                    prefab = _myIslandSmokePrefab;
                    break;
                case Island.IslandType.ViewIsland:
                case Island.IslandType.AttackIsland:
                    prefab = _viewIslandSmokePrefab;
                    break;
                case Island.IslandType.StealIsland:
                    prefab = _stealIslandSmokePrefab;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("islandType");
            }

            _smoke = (ParticleSystem)Instantiate(prefab);
            // Parenting the smoke to the sprite makes it follow the sprite's scale tweens and
            // visibility.
            _smoke.transform.parent = Sprite.transform;
        }

        // A level of zero or below has no sprite to show: a damaged item becomes Destroyed (debris
        // only), otherwise the slot is Empty.
        if (Item.Level <= 0)
        {
            SetState(Item.IsDamaged ? ItemState.Destroyed : ItemState.Empty);
            SetLocalTransform(position);

            if (CurrentState == ItemState.Destroyed)
                PlaceDebris();
            return;
        }

        SetState(Item.IsDamaged ? ItemState.Damaged : ItemState.Intact);

        // For a Building at level 3 this gives "b-3", or "b-3-d" when damaged.
        string spriteName = string.Format("{0}-{1}{2}", _itemTypePrefix, Item.Level,
            CurrentState == ItemState.Damaged ? "-d" : string.Empty);

        Sprite.SetSprite(Sprite.GetSpriteIdByName(spriteName));
        Sprite.RefreshShader();

        // The repair button appears here only in my-island view; OnTransitioned shows it on a
        // later switch into that view.
        if (Item.IsDamaged && TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView)
            SetRepairButton(isEnable: true);

        // Placement comes after SetState because SetLocalTransform picks the destroyed position
        // for Damaged and Destroyed states.
        SetLocalTransform(position);

        if (CurrentState == ItemState.Damaged)
            PlaceDebris();
    }

    /// <summary>
    /// Item types not matched here leave the prefix null, and the sprite name then starts with "-".
    /// </summary>
    private void SetPrefix()
    {
        switch (ItemType)
        {
            case IslandItemType.Artifacts:
                _itemTypePrefix = "ar";
                break;
            case IslandItemType.Nature:
                _itemTypePrefix = "n";
                break;
            case IslandItemType.Ships:
                _itemTypePrefix = "s";
                break;
            case IslandItemType.Building:
                _itemTypePrefix = "b";
                break;
            case IslandItemType.Animals:
                _itemTypePrefix = "a";
                break;
        }
    }

    #endregion

    #region Build / Repair

    private void OnTransitioned()
    {
        TransitionManager.TransitionState state = TransitionManager.Instance.CurrentState;
        if (state == TransitionManager.TransitionState.MyIslandView)
        {
            if (CurrentState == ItemState.Damaged && Constructable && RepairButton != null)
            {
                PlaceRepairButton();
                RepairButton.gameObject.SetActive(true);
            }
        }
        else if (RepairButton != null)
        {
            RepairButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Centres the button horizontally on the sprite bounds, raised by the sprite's full height,
    /// then nudges it away from the island name display.
    /// </summary>
    private void PlaceRepairButton()
    {
        if (RepairButton == null)
            return;

        Bounds bounds = Sprite.GetBounds();
        Vector3 buttonPosition = Sprite.transform.TransformPoint(bounds.center);
        buttonPosition.y += bounds.size.y;
        buttonPosition = AdjustPositionToAvoidNameDisplay(buttonPosition);

        RepairButton.transform.position = buttonPosition;
        RepairButton.transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Leaves the position unchanged when it is more than
    /// RepairButtonMinDistanceFromNameDisplayToAdjust screen units from the name display.
    /// Otherwise, if the vertical gap is under the inch threshold, it tries a shift up by that many
    /// inches and keeps it only if it increases the distance. At 320 dpi a 96-unit gap is 0.3 inch,
    /// so a shift is tried.
    /// </summary>
    private Vector3 AdjustPositionToAvoidNameDisplay(Vector3 targetPosition)
    {
        Camera orthographicCamera = GUIManager.Instance.GetComponent<Camera>();
        Vector3 result = targetPosition;
        Vector2 delta = CameraManager.GetScreenDelta(IslandNameView.Instance.transform.position, targetPosition, orthographicCamera, Camera.main);

        if (delta.magnitude > RepairButtonMinDistanceFromNameDisplayToAdjust)
        {
            return targetPosition;
        }
        if (Mathf.Abs(delta.y) / Screen.dpi < RepairButtonMinInchHeightFromNameDisplay)
        {
            Vector3 newTargetScreenPosition = CameraManager.MoveByScreenInch(targetPosition, new Vector2(0, RepairButtonMinInchHeightFromNameDisplay), Camera.main);
            Vector2 newDelta = CameraManager.GetScreenDelta(IslandNameView.Instance.transform.position, newTargetScreenPosition, orthographicCamera, Camera.main);
            if (newDelta.magnitude > delta.magnitude)
                result = newTargetScreenPosition;
        }

        return result;
    }

    /// <summary>
    /// _isBuy is set before the constructable check and reset if the check fails. On success it
    /// stays set until the response arrives.
    /// </summary>
    public void TryBuild(bool repair)
    {
        _isRepair = repair;
        _isBuy = true;
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.UIClick);

        var client = MideRel.JellyServiceLocator.CkmClient;

        if (!Constructable)
        {
            Debug.LogError("Item cannot be built; item not constructable.");
            _isBuy = false;
            return;
        }

        _inputlock = MideRel.JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, "ItemContainer", "Build item"));
        if (repair)
        {
            client.RepairIslandItem(ItemType, OnBuildResponse);
        }
        else
        {
            client.UpgradeIslandItem(ItemType, OnBuildResponse);
        }

        string actionName = _isRepair ? "repair" : "upgrade";

        MideRel.JellyServiceLocator.TraceLogManager.WriteEntry(
            "Asking to " + actionName + " item: " + ItemType +
            ", Level before: " + Item.Level +
            ", Gold before: " + client.LatestPlayerImage.Cash);
    }

    /// <summary>
    /// Runs through the coroutine service with no server response, so Build reads the client's
    /// latest island image. The sprite starts at 0.3 scale.
    /// </summary>
    public void Rebuild()
    {
        MideRel.JellyServiceLocator.CoroutineService.StartCoroutine(Build(isRebuildIsland: true));
    }

    private void OnClickedRepairButton()
    {
        TryBuild(repair: true);
    }

    /// <summary>
    /// Input is unlocked first, whether the purchase succeeded or failed.
    /// </summary>
    private void OnBuildResponse(BuildResponse buildResponse)
    {
        MideRel.JellyServiceLocator.InputManager.UnlockInput(_inputlock);

        if (ShopManager.Instance.CheckPurchaseResponse(buildResponse, buildResponse.CashSpent, PopupTrigger.IslandStore))
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShopItemBuy);
            AchievementManager.OnBuyItem(buildResponse.CashSpent);

            // An Empty slot is inactive. Here its sprite is scaled to zero and the slot turned on,
            // so Build can grow it from nothing.
            if (!gameObject.activeSelf)
            {
                Sprite.gameObject.transform.localScale = Vector3.zero;
                gameObject.SetActive(true);
            }

            StartCoroutine(Build(false, buildResponse));
        }
        else
        {
            _isBuy = false;
        }

        string actionName = _isRepair ? "Repaired" : "Upgraded";
        // The response's island is read for logging only when the error code is OK.
        if (buildResponse.ErrorCode == ErrorCodeType.OK)
        {
            MideRel.JellyServiceLocator.TraceLogManager.WriteEntry(
            actionName + " item: " + ItemType +
            " To Level: " + buildResponse.Island[ItemType].Level +
            ", Gold after: " + buildResponse.PlayerState.Cash);
        }
        else
        {
            MideRel.JellyServiceLocator.TraceLogManager.WriteEntry(actionName + " item: " + ItemType + ": Upgrade failed: " + buildResponse.ErrorCode);
        }
    }

    /// <summary>
    /// Uses the response island for a purchase, or the latest client image for a rebuild. The
    /// position is looked up for the new level.
    /// </summary>
    private IEnumerator Build(bool isRebuildIsland = false, BuildResponse baseServerResponse = null)
    {
        PlayerIsland island = (baseServerResponse == null) ? MideRel.JellyServiceLocator.CkmClient.LatestPlayerIslandImage : baseServerResponse.Island;

        ItemPosition position = Island.GetItemPosition(ItemType, island[ItemType].Level);
        string itemSpriteName = string.Format("{0}-{1}{2}", _itemTypePrefix, island[ItemType].Level, string.Empty);

        if (isRebuildIsland)
            Sprite.transform.localScale = new Vector3(0.3f, 0.3f, 1);

        if (TutorialManager.Instance != null)
        {
            TutorialManager.Instance.OnBuyRepairItem(itemSpriteName);
            string artifactLevels = string.Format("ar:{0}, n:{1}, s:{2}, b:{3}, a:{4}",
                island.Artifact.Level, island.Nature.Level, island.Ship.Level, island.Building.Level, island.Animal.Level);
            if (baseServerResponse != null)
                AnalyticsManager.LogBuyRepairItem(baseServerResponse.Island.Level, ItemType, baseServerResponse.Island[ItemType].Level, itemSpriteName, _isRepair, TutorialManager.Instance.InTutorial,
                    TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BeforeFirstItemBought, baseServerResponse.CashSpent, artifactLevels,
                    MideRel.JellyServiceLocator.IslandShop.IsItemOnSale(ItemType, baseServerResponse.Island[ItemType].Level - 1));
        }

        // Dereferences RepairButton without a null check, so this path needs the button assigned.
        if (RepairButton.gameObject.activeSelf)
            RepairButton.gameObject.SetActive(false);

        // Waits for the shop to slide closed, so the animation runs in view.
        if (MideRel.JellyServiceLocator.IslandShop.IsOpen)
            yield return StartCoroutine(MideRel.JellyServiceLocator.IslandShop.WaitSlideClose());

        BuildingAnimation.Play(this, _isRepair);

        // Only upgrades play the shine and post the item-buy event; repairs skip both.
        if (!_isRepair)
        {
            _newItemShine.Play();

            Assets.Scripts.Managers.OpenGraph.PostItemBuy(island.Level, ItemType, island[ItemType].Level);
        }

        // A first-level upgrade starts from zero scale, so only repairs and higher levels shrink
        // the existing sprite to 0.3 before the swap.
        if (_isRepair || island[ItemType].Level != 1)
        {
            if (!Sprite.gameObject.activeSelf)
            {
                Sprite.gameObject.SetActive(true);

                // one frame delay so it won't show up at full scale for a frame
                yield return new WaitForEndOfFrame();
            }

            Vector3JellyTween.Play<ScaleTween>(Sprite.gameObject, new Vector3(0.3f, 0.3f, 1), 0.25f, Easing.EaseType.EaseOutCubic);
        }

        // The one-second wait keeps the sprite swap in step with the spark of the build animation.
        yield return new WaitForSeconds(1.0f); // to sync with spark;

        // forced bypasses the _isBuy guard, and SetItem then clears _isBuy.
        SetItem(island[ItemType], Island.Type, position, forced: true);

        Sprite.RefreshShader();
        Vector3JellyTween.Play<ScaleTween>(Sprite.gameObject, new Vector3(1, 1, 1), 0.5f, Easing.EaseType.EaseOutBounce);

        if (baseServerResponse != null && baseServerResponse.PlayerState != null)
            GUIManager.Instance.UpdateCash(baseServerResponse.PlayerState.Cash, useSound: true);

        if (IslandManager.Instance.CheckIslandCompletion())
            GUIManager.Instance.ShowFinishIsland();
    }

    #endregion

    public void ClearTexture()
    {
        Sprite.GetComponent<Renderer>().material.mainTexture = null;
        Sprite.SetSprite((string)null);
    }

    /// <summary>
    /// A null position returns before Initialize. Damaged counts as destroyed here, so damaged
    /// items use the destroyed position and rotation.
    /// </summary>
    public void SetLocalTransform(ItemPosition itemPositon)
    {
        if (itemPositon == null)
            return;

        Initialize();

        bool isDestroyed = CurrentState == ItemState.Destroyed || CurrentState == ItemState.Damaged;

        _transform.localPosition = isDestroyed ? itemPositon.GetDestroyedPositionVector3() : itemPositon.GetPositionVector3();

        Vector3 rotation = _transform.localEulerAngles;
        // For example, LocalRotationZ 10 and DestroyedDeltaRotation 5 give z = 15 when damaged and
        // 10 when intact. Rotation y is fixed at 90 and x at 0.
        rotation.z = isDestroyed ? itemPositon.LocalRotationZ + itemPositon.DestroyedDeltaRotation : itemPositon.LocalRotationZ;

        rotation.y = 90f;
        rotation.x = 0f;

        _transform.localEulerAngles = rotation;
        Scale = itemPositon.Scale;

        // Ship movement is toggled only when the position defines it and the sprite has the
        // component.
        bool? shipMovement = itemPositon.ShipMovement;
        if (shipMovement != null && ShipMovement != null)
            ShipMovement.enabled = itemPositon.ShipMovement.Value;
    }

}
