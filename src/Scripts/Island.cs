/*
 * Runs one island in the scene: it loads the art for its level, places its five item containers,
 * and plays the animations for sinking, rising, sliding and attacks. Awake must run first: it
 * binds the containers found among its children, stores the start positions and shallow-water
 * settings, and creates the water ripples. SetItems loads the level's bundle package only when the
 * level changes, then places each container from that level's data. Two tweens move the island:
 * the public MoveTween slides it by MoveTargetPosition and back, while the MoveTween on this
 * object sinks it to InitialPosition + SinkPosition and raises it again. The _isSinked flag is set
 * by SinkIsland and cleared by RiseIsland and by the animated ReturnIsland path; while it is set,
 * ShowAvatar does nothing.
 */
using System;
using System.Collections;
using UnityEngine;
using PirateKings.Framework.Services;
using PirateKings.Game.MyPirateAvatar;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using PirateKings.Game.MyPirateAvatar.Inventory;
using PirateKings.Input;
using PirateKings.AssetBundleManagment.IslandAssetBundlePackages;
using MideRel;
using MideRel.Extensions;

/// <summary>
/// Awake takes the MoveTween on this same object as the sink and rise tween, so the attribute
/// ensures that component exists.
/// </summary>
[RequireComponent(typeof(MoveTween))]
public class Island : MonoBehaviour 
{
	/// <summary>
	/// Type decides which shared avatar Awake binds (MyIsland and None bind none), whether
	/// SetTypeSpecificPositions moves the ship, and whether PlayAttackAnimation raises the shield
	/// or plays the coin explosion.
	/// </summary>
	public enum IslandType { None, MyIsland, ViewIsland, AttackIsland, StealIsland }

    public IslandType Type;
    public Renderer Ground;
    public Transform ItemParent;

    /// <summary>
    /// Awake replaces this container and the four below with any child ItemContainer whose ItemType
    /// matches.
    /// </summary>
    public ItemContainer Animal;

    public ItemContainer Artifact;

    public ItemContainer Building;

    public ItemContainer Nature;

    public ItemContainer Ship;

    public IslandCash Cash;

    public ParticleSystem CoinExplosion;
    public ParticleSystem CoinFlowParticles;

    public Transform WaterRipplesParent;
    public ParticleSystem WaterRipplesPrefab;
    public ParticleSystem FoamRipples;
    /// <summary>
    /// The delay, in seconds, before PlayFoamRipples starts FoamRipples during a rise with waves.
    /// </summary>
    public float FoamRipplesDelay;

    public ParticleSystem Bubbles;
	public Animation FlagAnimation;
    public Renderer Flag;
    /// <summary>
    /// The local Y that Awake gives the spawned ripple instance, whichever parent it has.
    /// </summary>
    public float WaterRipplesPositionY = 0.02012511f;

    /// <summary>
    /// Selects which IslandAvatars.StealAvatars entry a StealIsland uses, so it must be a valid
    /// index into that list.
    /// </summary>
    public int IslandIndex;

    public GameObject ItemExplosion;
    
    public MoveTween MoveTween;
    /// <summary>
    /// An offset added to the MoveTween transform's starting local position, not an absolute
    /// position.
    /// </summary>
    public Vector3 MoveTargetPosition;

    public float MoveTime = 0.8f;
    public float SinkTime = 1.35f;
    public float RiseTime =1.35f;

    public GameObject IslandAddons;

    private Vector3 _initialMoveTweenPosition;

    private MoveTween _sinkTween;
    /// <summary>
    /// An offset from InitialPosition. For example, InitialPosition (0, 0, 5) with the default
    /// gives a sunk position of (0, -20, 5).
    /// </summary>
    public Vector3 SinkPosition = new Vector3(0f,-20f,0f);


    #region Level Data

    /// <summary>
    /// The number of world versions plus 3, or 0 before a login response exists. For example, 4
    /// versions give a cap of 7, and SetItems clamps island levels to it.
    /// </summary>
    public static int MaxIslandLevel{
        get{
            if (LoginResponseContainer.LoginResponse == null){ return 0; }
			var resourceManager = JellyServiceLocator.ResourceManager;
            return LoginResponseContainer.LoginResponse.WorldVersions.Count + 3;
        }
    }
    #endregion

    #region Properties

    public Shield Shield;
    public Vector3 InitialPosition { get; private set; }
    private Transform _transform;
    private PlayerAvatar _avatar;

    public int CurrentLevel { get; private set; }
    public PlayerIsland IslandObject { get; set; }
    public IslandData IslandData { get; set;}

    /// <summary>
    /// Maps each of the five item types to its container and throws for any other value.
    /// </summary>
    public ItemContainer this[IslandItemType type]{
        get{
            switch(type){
            case IslandItemType.Artifacts: return Artifact;
            case IslandItemType.Nature: return Nature;
            case IslandItemType.Ships: return Ship;
            case IslandItemType.Building: return Building;
            case IslandItemType.Animals: return Animal;
            }
            throw new ArgumentOutOfRangeException("type");
        }
    }

    /// <summary>
    /// True when at least one container has a level above 0.
    /// </summary>
    public bool HasItems{
        get { return Artifact.Level > 0 || Nature.Level > 0 || Ship.Level > 0 || Building.Level > 0 || Animal.Level > 0; }
    }

    #endregion

    #region Animations

    public VectorTweenData RiseIslandTweenData;

    public IslandShowWaves IslandShowWaves;

    public GameObject ShallowWater;
    public Easing.EaseType ScaleDownShallowWaterEase = Easing.EaseType.SPRING;
    public Vector3 ShallowWaterMinScale = Vector3.one;
    public float ScaleDownShallowWaterTime =1f;

	public float MinShallowWaterAlpha;
    public Easing.EaseType ScaleUpShallowWaterEase = Easing.EaseType.SPRING;
	public float ScaleUpDelay = 1f;
    public float ScaleUpShallowWaterTime = 1f;

    private ValueToTween _shallowWaterValueTween;
    private ScaleTween _shallowWaterScaleTween;
    private float _shallowWaterAlpha;
    private Color _shallowWaterColor;
    private Vector3 _shallowWaterMaxScale;

    private ParticleSystem _waterRipples;

    private Vector3 _flagOriginalPosition;
	private Quaternion _flagOriginalRotation;
	
    #endregion

    private void Awake()
    {
		_transform = transform;
		// OnDestroy removes this handler again, so the event bus stops calling into a destroyed
		// island.
		JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarChanged += OnPlayerAvatarChanged;

        // When two children share an ItemType, the last one found wins. Each container gets a back
        // reference to this island.
        var items = GetComponentsInChildren<ItemContainer>();
        foreach (var item in items)
        {
            item.Island = this;
            switch (item.ItemType)
            {
            case IslandItemType.Artifacts:
                    Artifact = item;
                    break;
                case IslandItemType.Nature:
                    Nature = item;
                    break;
                case IslandItemType.Ships:
                    Ship = item;
                    break;
                case IslandItemType.Building:
                    Building = item;
                    break;
                case IslandItemType.Animals:
                    Animal = item;
                    break;
            }
        }
		
		// Stores the flag's resting pose so ResetFlagPosition can undo whatever FlagAnimation
		// moved.
		if (FlagAnimation != null) 
		{
			_flagOriginalPosition = FlagAnimation.transform.localPosition;
			_flagOriginalRotation = FlagAnimation.transform.localRotation;
        }

        _sinkTween = GetComponent<MoveTween>();

        // Stored once, before any sink. It is the base for every sink position and the target of
        // every rise.
        InitialPosition = _transform.localPosition;
        _initialMoveTweenPosition = MoveTween.transform.localPosition;

        // Resets the item root to the island origin, turned 90 degrees about Y. The item
        // placements are relative to this frame.
        ItemParent.localPosition = Vector3.zero;

        var euler = Vector3.zero;
        euler.y = 90;
        ItemParent.localEulerAngles = euler;

        // These three settings override whatever the inspector held, so every rise ends exactly at
        // the Awake position and lasts RiseTime.
        RiseIslandTweenData.Target = InitialPosition;
        RiseIslandTweenData.IsLocalTween = true;
        RiseIslandTweenData.Time = RiseTime;

        // ViewIsland and AttackIsland share one attack avatar. A StealIsland takes one steal
        // avatar by IslandIndex.
        switch (Type)
        {
            case IslandType.MyIsland:
                break;
            case IslandType.AttackIsland:
            case IslandType.ViewIsland:
                _avatar = IslandAvatars.Instance.AttackAvatar;
                break;
            case IslandType.StealIsland:
                _avatar = IslandAvatars.Instance.StealAvatars[IslandIndex];
                break;
        }

        // Stores the full scale and alpha so RiseIsland can restore them after SinkIsland has
        // shrunk and faded the water. The value tween then drives the alpha through
        // UpdateShallowWaterAlpha.
        if (ShallowWater != null)
        {
            _shallowWaterMaxScale = ShallowWater.transform.localScale;
            _shallowWaterValueTween = ShallowWater.GetComponent<ValueToTween>();
            _shallowWaterValueTween.OnValueChanged = UpdateShallowWaterAlpha;
            _shallowWaterScaleTween = ShallowWater.GetComponent<ScaleTween>();
            // Renderer.material returns this renderer's own material instance, so the alpha
            // changes affect only this island's water.
            _shallowWaterColor = ShallowWater.GetComponent<Renderer>().material.GetColor("_TintColor");
            _shallowWaterAlpha = _shallowWaterColor.a;
        }

        if (WaterRipplesPrefab != null){
            _waterRipples = Instantiate(WaterRipplesPrefab);
            var trans = _waterRipples.transform;
            trans.parent = WaterRipplesParent;

            // If the ripples hang under the island itself, they sit at its origin. Otherwise they
            // copy the island's local position, which places them under it in a shared parent. In
            // both cases Y is then replaced.
            var pos = WaterRipplesParent == _transform ? Vector3.zero : _transform.localPosition;
            
            pos.y = WaterRipplesPositionY;
            trans.localPosition = pos;
            // The ripple size follows the wider horizontal scale. For example, a scale of (3, 1,
            // 2) gives a start size of 3.
            _waterRipples.startSize = Mathf.Max(_transform.localScale.x, _transform.localScale.z);

            _waterRipples.Play();
        }
    }

	/// <summary>
	/// Ignores null avatars. Otherwise it requests the avatar's icon data and applies the flag
	/// texture when the asynchronous callback arrives.
	/// </summary>
	private void OnPlayerAvatarChanged(PirateAvatar avatar)
	{
		if (avatar == null) 
		{
			return;
        }
        avatar.GetIconsVisualDataAsync((resultType, visualData) => {
            SetFlag(visualData.PirateFlagTexture);
        });
    }

    /// <summary>
    /// Expects FlagAnimation to be assigned, and restores the pose that Awake captured.
    /// </summary>
    public void ResetFlagPosition()
	{
		FlagAnimation.transform.localPosition = _flagOriginalPosition;
        FlagAnimation.transform.localRotation = _flagOriginalRotation;
	}

    /// <summary>
    /// Runs after the containers are placed in SetItems. Only AttackIsland changes anything: it
    /// moves the ship 2 units along +Z in its parent's space.
    /// </summary>
    private void SetTypeSpecificPositions(){
        switch (Type) {
            case IslandType.None:
            case IslandType.MyIsland:
            case IslandType.ViewIsland:
            case IslandType.StealIsland:
                break;
            case IslandType.AttackIsland:
                Ship.transform.localPosition += Vector3.forward * 2f;
                break;
        }
    }
    /// <summary>
    /// The value tween calls this each step. It writes the alpha into the cached color and pushes
    /// that color back as _TintColor.
    /// </summary>
    private void UpdateShallowWaterAlpha(float currentvalue)
    {
        _shallowWaterColor.a = currentvalue;
        ShallowWater.GetComponent<Renderer>().material.SetColor("_TintColor", _shallowWaterColor);
    }

    /// <summary>
    /// Reports loading progress for the level set in CurrentLevel, which is the last one SetItems
    /// began loading.
    /// </summary>
    public float GetIslandLoadProgress()
	{	
		var resourceManager = JellyServiceLocator.ResourceManager;

		return resourceManager.GetIslandLoadProgress(CurrentLevel);
    }

    /// <summary>
    /// A coroutine. A null island shows a server error popup and stops without calling either
    /// callback. Otherwise it clamps the level and reloads assets when the level changed. Then it
    /// places all five containers, applies the type offsets, build animations and smoke, and
    /// finally calls islandUpdatedCallback and then callback.
    /// </summary>
    public IEnumerator SetItems(PlayerIsland island, Action<Island> callback = null, Action islandUpdatedCallback = null)
    {
        if (island == null){
            Debugger.Log("Island is null", Debugger.LogLevelType.Error);
            GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ServerError);
            yield break;
        }
        IslandObject = island;
        // This changes the caller's PlayerIsland. For example, with a cap of 7, level 9 becomes 7.
        if (island.Level > MaxIslandLevel) { island.Level = MaxIslandLevel; }

        // A level equal to CurrentLevel reuses the loaded IslandData and textures. ClearTextures
        // sets CurrentLevel to 0, which forces a reload on the next call.
        if (island.Level != CurrentLevel){
            CurrentLevel = island.Level;
			var coroutineService = JellyServiceLocator.CoroutineService;
			var resourceManager = JellyServiceLocator.ResourceManager;
    		
			IslandBundlePackage package = null;
			// Waits for the resource manager's coroutine. The package is assigned inside its
			// callback, so it is read only after this yield resumes.
			yield return coroutineService.StartCoroutine(resourceManager.GetIslandData<IslandBundlePackage>(island.Level, assetPackage => {
			    package = assetPackage;
			}));

            IslandData = package.IslandData;
            Ground.material.mainTexture = package.IslandSkin;

            // Every container starts on frame 0 of the new level's sprite collection, before
            // SetItem picks its real frame.
            var collection = package.IslandItemsSprites;
            Building.Sprite.SetSprite(collection, 0);
            Animal.Sprite.SetSprite(collection, 0);
            Nature.Sprite.SetSprite(collection, 0);
            Ship.Sprite.SetSprite(collection, 0);
            Artifact.Sprite.SetSprite(collection, 0);
            // Releases assets no longer referenced, such as the previous level's textures that
            // were just replaced.
            Resources.UnloadUnusedAssets();
        }

        // Item level L uses data entry L - 1, and level 0 shares entry 0. For example, a building
        // at level 3 reads Buildings[2].
        Building.SetItem(island.Building, Type, IslandData.Buildings[island.Building.Level > 0 ? island.Building.Level - 1 : 0]);
        Animal.SetItem(island.Animal, Type, IslandData.Animals[island.Animal.Level > 0 ? island.Animal.Level - 1 : 0]);
        Nature.SetItem(island.Nature, Type, IslandData.Natures[island.Nature.Level > 0 ? island.Nature.Level - 1 : 0]);
        Ship.SetItem(island.Ship, Type, IslandData.Ships[island.Ship.Level > 0 ? island.Ship.Level - 1 : 0]);
        Artifact.SetItem(island.Artifact, Type, IslandData.Artifacts[island.Artifact.Level > 0 ? island.Artifact.Level - 1 : 0]);

        // These follow SetItem because they work from the containers' newly set items and
        // positions.
        SetTypeSpecificPositions();
        PlaceBuildAnimations();
        PlaceSmokeEffects();

        islandUpdatedCallback.SafeInvoke();
        callback.SafeInvoke(this);
    }

    private void PlaceBuildAnimations()
    {
        Building.PlaceBuildAnimation();
        Animal.PlaceBuildAnimation();
        Nature.PlaceBuildAnimation();
        Ship.PlaceBuildAnimation();
        Artifact.PlaceBuildAnimation();
    }

    private void PlaceSmokeEffects()
    {
        Building.SetSmokeTransform(Type);
        Animal.SetSmokeTransform(Type);
        Nature.SetSmokeTransform(Type);
        Ship.SetSmokeTransform(Type);
        Artifact.SetSmokeTransform(Type);
    }

    /// <summary>
    /// Forwards the build or repair request to the matching container. Unknown item types do
    /// nothing.
    /// </summary>
    public void TryBuildingItem(IslandItemType itemType, bool repair)
    {
        switch (itemType)
        {
            case IslandItemType.Artifacts:
                Artifact.TryBuild(repair);
                break;
            case IslandItemType.Nature:
                Nature.TryBuild(repair);
                break;
            case IslandItemType.Ships:
                Ship.TryBuild(repair);
                break;
            case IslandItemType.Building:
                Building.TryBuild(repair);
                break;
            case IslandItemType.Animals:
                Animal.TryBuild(repair);
                break;
        }
    }

    /// <summary>
    /// Sets all five containers to the Destroyed state at once, with no delay between them.
    /// </summary>
    public void DestroyAllItems()
    {
        Artifact.SetState(ItemContainerBase.ItemState.Destroyed);
        Nature.SetState(ItemContainerBase.ItemState.Destroyed);
        Ship.SetState(ItemContainerBase.ItemState.Destroyed);
        Building.SetState(ItemContainerBase.ItemState.Destroyed);
        Animal.SetState(ItemContainerBase.ItemState.Destroyed);
    }

    /// <summary>
    /// Starts the staggered rebuild on this MonoBehaviour, so the sequence needs the object to stay
    /// active.
    /// </summary>
    public void Rebuild()
    {
        StartCoroutine(RebuildInternal());
    }

    private IEnumerator RebuildInternal()
    {
        // Player input stays locked from the first rebuild until the final unlock, roughly 2
        // seconds across the four waits.
        var lockObject = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, "Rebuild Island", "RebuildIslandSequence"));

        // One wait object is reused for all four half-second pauses.
        var waitObject = new WaitForSeconds(0.5f);

        Artifact.Rebuild();
        yield return waitObject;
        Nature.Rebuild();
        yield return waitObject;
        Ship.Rebuild();
        yield return waitObject;
        Building.Rebuild();
        yield return waitObject;
        Animal.Rebuild();

		JellyServiceLocator.InputManager.UnlockInput(lockObject);
    }

    /// <summary>
    /// Slides the island by MoveTargetPosition from its start, easing out over MoveTime. With
    /// instant set, it snaps there and skips the tween.
    /// </summary>
    public void MoveIsland(bool instant = false)
    {
        if (instant)
        {
            MoveTween.transform.localPosition = MoveTargetPosition + _initialMoveTweenPosition;
            return;
        }

        MoveTween.Play(MoveTargetPosition + _initialMoveTweenPosition, MoveTime, Easing.EaseType.EaseOut);
    }

    /// <summary>
    /// Snaps or springs the island down to InitialPosition + SinkPosition. sinkTime, when given,
    /// replaces SinkTime. The shallow water shrinks to its minimum scale and fades from its stored
    /// alpha to MinShallowWaterAlpha. The ripples stop and _isSinked is set.
    /// </summary>
    public void SinkIsland(bool instant = false, float? sinkTime = null)
    {
        if (instant)
        {
            _transform.localPosition = InitialPosition + SinkPosition;
            return;
        }

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.IslandDown);
        // An explicit sinkTime of 0.5 takes priority over the SinkTime field.
        _sinkTween.Play(InitialPosition + SinkPosition,sinkTime.HasValue? sinkTime.Value: SinkTime, Easing.EaseType.SPRING);
        if (ShallowWater != null)
        {
            if (!ShallowWater.activeSelf){
                ShallowWater.SetActive(true);
            }
            // The water is activated first, because a tween on an inactive object would not be
            // seen.
            _shallowWaterScaleTween.Play(ShallowWaterMinScale, ScaleDownShallowWaterTime, ScaleDownShallowWaterEase, 0f, false);
			_shallowWaterValueTween.Play(_shallowWaterAlpha, MinShallowWaterAlpha, ScaleDownShallowWaterTime, ScaleDownShallowWaterEase, 0f, false);
        }

		if(_waterRipples!=null)
		{
			_waterRipples.Stop(true);
		}
        // From here on, ShowAvatar does nothing until a rise or an animated return clears this
        // flag.
        _isSinked = true;
    }

    /// <summary>
    /// Stops the ripples, then slides the MoveTween transform back to its starting local position,
    /// or snaps it there when instant.
    /// </summary>
    public void ReturnIsland(bool instant = false)
    {
		if(_waterRipples!=null){
			_waterRipples.Stop();
		}

        if (instant)
        {
            MoveTween.transform.localPosition = _initialMoveTweenPosition;
            return;
        }
        
        MoveTween.Play(_initialMoveTweenPosition, MoveTime, Easing.EaseType.EaseIn);
        _isSinked = false;
    }

    private bool _isSinked;
    /// <summary>
    /// A coroutine. It sets flag visibility and plays the stored rise tween back to
    /// InitialPosition. With playWaveAnimation it also grows and re-fades the shallow water, runs
    /// the show waves and queues the foam ripples. Then it restarts the ripples, waits 0.8 s, plays
    /// the rise sound and clears _isSinked.
    /// </summary>
    public IEnumerator RiseIsland(bool isFlagVisible, bool playWaveAnimation){
        
        InitializeFlag(isFlagVisible);
        JellyTweenUtil.Play(_sinkTween, RiseIslandTweenData);

        if(playWaveAnimation)
        {
            if (ShallowWater != null)
            {
                // When the water was hidden, it is set to its minimum scale before activation so
                // it grows from small instead of popping in at full size.
                if (!ShallowWater.activeSelf)
                {
                    ShallowWater.transform.localScale = ShallowWaterMinScale;
                    ShallowWater.SetActive(true);
                }
                _shallowWaterScaleTween.Play(_shallowWaterMaxScale, ScaleUpShallowWaterTime, ScaleUpShallowWaterEase, 0f, false);
                _shallowWaterValueTween.Play(MinShallowWaterAlpha, _shallowWaterAlpha, ScaleDownShallowWaterTime, ScaleUpShallowWaterEase, 0f, false);
            }

            if(IslandShowWaves != null)
            {
                StartCoroutine(IslandShowWaves.Play());
            }

            StartCoroutine(PlayFoamRipples());
        }

        if (_waterRipples != null){
            _waterRipples.Play(true);
        }

        // ShowAvatar is still blocked during this wait, because _isSinked is cleared only
        // afterwards.
        yield return new WaitForSeconds(0.8f);

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.IslandUp);
        _isSinked = false;
    }
    /// <summary>
    /// Snaps the island to its sunk position without sound or water effects, and leaves _isSinked
    /// unchanged.
    /// </summary>
    public void HideBellowSurface()
    {
        _transform.localPosition = InitialPosition + SinkPosition;
    }

    public void HideWaves()
    {
        if (_waterRipples != null)
        {
            _waterRipples.Stop(true);
            // Stopping alone leaves live particles on screen, so writing 0 particles also clears
            // the ones already emitted.
            _waterRipples.SetParticles(GameManager.Instance.EmptyParticles, 0);
        }

        if (ShallowWater != null)
        {

            ShallowWater.SetActive(false);
        }
    }

    /// <summary>
    /// A coroutine that does nothing when FoamRipples is unassigned. Otherwise it waits
    /// FoamRipplesDelay before playing.
    /// </summary>
    private IEnumerator PlayFoamRipples(){
        if(FoamRipples == null){ yield break; }
        yield return new WaitForSeconds(FoamRipplesDelay);
        FoamRipples.Play();
    }

    public void PlayWaterRipples()
    {
        if(_waterRipples != null){
            _waterRipples.Play();
        }
    }

    public void PlayBubbles() {
        if(Bubbles == null){ return; }
        Bubbles.Play();
    }

    public void StopBubbles() {
        if(Bubbles == null){ return; }
        Bubbles.Stop();
    }

    /// <summary>
    /// Shows or hides the flag object directly, without playing its animation.
    /// </summary>
    public void InitializeFlag(bool isFlagVisible)
    {
        if(FlagAnimation == null){
            return;
        }
        FlagAnimation.gameObject.SetActive(isFlagVisible);
    }

    /// <summary>
    /// Activates the flag if needed, then plays the drop sound and the flag animation.
    /// </summary>
    public void ShowFlag()
    {
        if (FlagAnimation == null)
		{
			return;
		}
		
        if (!FlagAnimation.gameObject.activeSelf)
        {
            FlagAnimation.gameObject.SetActive(true);
        }
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.FlagDrop);
        FlagAnimation.Play();
    }

    public void SetFlag(Texture pirateFlagTexture)
    {
        if (Flag == null)
        {
            return;
        }

        Flag.material.mainTexture = pirateFlagTexture;
    }

    /// <summary>
    /// Applies the current player avatar's flag texture through SetFlag(Texture), after the
    /// asynchronous icon request completes.
    /// </summary>
    public void SetFlag(byte flagIndex)
    {
        if (Flag == null){
            return;
        }

        var avatar = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar;
        avatar.GetIconsVisualDataAsync((resultType, visualData) => {
            SetFlag(visualData.PirateFlagTexture);
        });
    }

    private void PlayCoinExplosion()
    {
        if (CoinExplosion != null){
            CoinExplosion.Play();
        }
    }

    public void PlayStealAnimation(bool didStealFromCashKing){
        // Invoke finds the method by name, so renaming PlayCoinExplosion would silently stop the
        // delayed burst.
        Invoke("PlayCoinExplosion", 0.2f);
        
        if (didStealFromCashKing){
            ConfettiEffect.Instance.PlayEffect(true);
        }
    }

    /// <summary>
    /// A coin-stash hit on the player's own island fades the shield in and out over 6 s. On other
    /// islands it moves the coin burst to hitPos. Any other result moves both explosions onto the
    /// hit item's sprite and hides the item explosion after 2 s. Islands other than MyIsland then
    /// play the coin burst.
    /// </summary>
    public void PlayAttackAnimation(AttackResult attackType, Vector3 hitPos, IslandItemType type = IslandItemType.Animals)
    {
        switch (attackType)
        {
            case AttackResult.HitCoinStash:
                if (Type == IslandType.MyIsland)
                {
                    Shield.FadeInOutShield(6f);
                }
                else if (CoinExplosion)
                {
                    CoinExplosion.transform.position = hitPos;
                }
                break;

            default:
                // Artifact is the fallback when type matches none of the cases.
                ItemContainer itemContainer = Artifact;
                switch (type)
                {
                    case IslandItemType.Artifacts:
                        itemContainer = Artifact;
                        break;
                    case IslandItemType.Nature:
                        itemContainer = Nature;
                        break;
                    case IslandItemType.Ships:
                        itemContainer = Ship;
                        break;
                    case IslandItemType.Building:
                        itemContainer = Building;
                        break;
                    case IslandItemType.Animals:
                        itemContainer = Animal;
                        break;
                }

                if (CoinExplosion)
                {
                    CoinExplosion.transform.position = itemContainer.Sprite.gameObject.transform.position;
                }

                ItemExplosion.transform.position = itemContainer.Sprite.gameObject.transform.position;
                ItemExplosion.SetActive(true);
                Invoke("HideExplosion", 2f);
                break;
        }

        // This runs after either branch, so a non-own island bursts coins for every attack result.
        if (Type != IslandType.MyIsland)
        {
            PlayCoinExplosion();
        }
    }

    private void HideExplosion(){
        ItemExplosion.SetActive(false);
    }

    /// <summary>
    /// Returns early while the island is sunk. Otherwise it shows the bound avatar and plays its
    /// sound.
    /// </summary>
    public void ShowAvatar(SimplePlayer player, bool showCrown, bool showName)
    {
        if (_isSinked)
        {
            return;
        }

        _avatar.Show(player, showCrown, false, showName);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AvatarShow);
    }

    /// <summary>
    /// Unlike the overload above, this ignores _isSinked, plays no sound and passes an explicit
    /// position.
    /// </summary>
    public void ShowAvatar(SimplePlayer player, bool showCrown, bool showName, Vector3 position)
    {
        _avatar.Show(player, showCrown, false, showName, position);
    }

    public void HideAvatar()
    {
        _avatar.Hide();
    }

    /// <summary>
    /// Drops the ground and item textures. Resetting CurrentLevel to 0 makes the next SetItems
    /// reload the level package.
    /// </summary>
    public void ClearTextures(){
        CurrentLevel = 0;
        Ground.material.mainTexture = null;
        Animal.ClearTexture();
        Artifact.ClearTexture();
        Building.ClearTexture();
        Nature.ClearTexture();
        Ship.ClearTexture();
    }

    /// <summary>
    /// Plays one gain sound when any star is showing, then collects each container's star in turn.
    /// </summary>
    public void CollectAllStars(bool showAnimation)
    {
        if(!HasVisibleStars())
        {
            return;
        }

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StarGain);
        CollectStar(Animal, showAnimation);
        CollectStar(Building, showAnimation);
        CollectStar(Nature, showAnimation);
        CollectStar(Artifact, showAnimation);
        CollectStar(Ship, showAnimation);
        
        // Without the animation, nothing else refreshes the star display, so the GUI is updated
        // once after all stars are removed.
        if(!showAnimation)
        {
            GUIManager.Instance.UpdateStars();
        }
    }

    /// <summary>
    /// Skips containers whose build animation or star is missing or inactive. With animation, the
    /// star plays its own collect sequence. Otherwise it is removed and the flying star's end is
    /// reported at once.
    /// </summary>
    private void CollectStar(ItemContainer item, bool showAnimation)
    {
        if(item.BuildingAnimation == null 
            || !item.BuildingAnimation.gameObject.activeSelf 
            || item.BuildingAnimation.Star == null 
            || !item.BuildingAnimation.Star.gameObject.activeSelf 
        )
        {
            return;
        }                

        if (showAnimation && item.BuildingAnimation.Star.gameObject.activeSelf)
        {
            item.BuildingAnimation.Star.CollectStar();
        }
        else
        {
            item.BuildingAnimation.Star.Remove();
            GUIManager.Instance.FlyingStar.StarReachedEnd();
        }
    }

    /// <summary>
    /// Returns false when the animal container has no build animation or star. Otherwise it returns
    /// true if any of the five stars is active.
    /// </summary>
    private bool HasVisibleStars()
    {
        if (Animal.BuildingAnimation == null
            || Animal.BuildingAnimation.Star == null
        )
        {
            return false;
        }


        return Animal.BuildingAnimation.Star.gameObject.activeSelf ||
            Building.BuildingAnimation.Star.gameObject.activeSelf ||
            Nature.BuildingAnimation.Star.gameObject.activeSelf ||
            Artifact.BuildingAnimation.Star.gameObject.activeSelf ||
            Ship.BuildingAnimation.Star.gameObject.activeSelf;
    }

    /// <summary>
    /// Returns the placement entry for an item level, with the same L - 1 mapping as SetItems and
    /// level 0 sharing entry 0. Logs an error and returns null before any level has been loaded.
    /// </summary>
    public ItemPosition GetItemPosition(IslandItemType itemType, int itemLevel){

		if (IslandData == null)
		{
			Debugger.Log("IslandData hasn't been set.", Debugger.LogLevelType.Error);
			return null;
		}

        if (itemLevel == 0){
            switch (itemType)
            {
                case IslandItemType.Artifacts:
                    return IslandData.Artifacts[0];
                case IslandItemType.Nature:
                    return IslandData.Natures[0];
                case IslandItemType.Ships:
                    return IslandData.Ships[0];
                case IslandItemType.Building:
                    return IslandData.Buildings[0];
                case IslandItemType.Animals:
                    return IslandData.Animals[0];
                default:
                    Debug.LogError("Unhandled island item type");
                    return null;
            }
        }

        switch (itemType)
        {
            case IslandItemType.Artifacts:
                return IslandData.Artifacts[itemLevel - 1];
            case IslandItemType.Nature:
                return IslandData.Natures[itemLevel - 1];
            case IslandItemType.Ships:
                return IslandData.Ships[itemLevel - 1];
            case IslandItemType.Building:
                return IslandData.Buildings[itemLevel - 1];
            case IslandItemType.Animals:
                return IslandData.Animals[itemLevel - 1];
            default:
                Debug.LogError("Unhandled island item type");
                return null;
        }
    }

    /// <summary>
    /// Re-enables the add-ons when the island is enabled. The ripples restart only when both the
    /// add-ons and the ripple instance exist.
    /// </summary>
    private void OnEnable()
    {
        if (IslandAddons != null)
        {
            IslandAddons.SetActive(true);
            if (_waterRipples != null)
            {
                _waterRipples.Play();
            }
        }
    }

    /// <summary>
    /// Hides the add-ons along with the island. The ripples are left as they were.
    /// </summary>
    private void OnDisable()
    {
        if (IslandAddons != null)
        {
            IslandAddons.SetActive(false);
        }
    }

	/// <summary>
	/// Pairs with the subscription in Awake.
	/// </summary>
	private void OnDestroy()
	{
		JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarChanged -= OnPlayerAvatarChanged;
	}
}
