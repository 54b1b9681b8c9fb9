/*
 * Singleton that plays background music on its own AudioSource and sound effects on two child
 * sources, one for one-shot or delayed clips and one for loops. Init creates the child sources.
 * Start then starts the music only once GameManager is initialized and sets _isInit, which PlayFX
 * requires. Effects are chosen by casting a SoundFXType to an index into SoundFX, so the enum
 * order must match the array order. Volume setters push values straight to the sources, and
 * SetVolumesSmooth fades both volumes over time and resolves a promise at the end.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : JellySingleton<AudioManager, AudioManager>
{
	/// <summary>
	/// Each value's integer position is its index into SoundFX; inserting or reordering values
	/// shifts which clip every later value plays.
	/// </summary>
	public enum SoundFXType
	{
		WheelButtonPress,
		WheelSpinLoop,
		WheelSpinEnd,
		WheelWinCashSmall,
		WheelWinSpins,
		WheelWinSteal,
		WheelWinAttack,
		WheelWinShield,
		AttackCannonShoot,
		AttackCannonWhistle,
		AttackBoom,
		AttackShieldCrack,
		DailyReelSpin,
		DailyReelStop,
		DailyCashFlow,
		DailyLeverPull,
		ShopBuild,
		ShopItemBuiltStar,
		ShopItemBuy,
		StarGain,
		UIClick,
		Transition,
		WaterSplash,
		TreasureJump,
		TreasureHit,
		ShieldGainSuccess,
		ShieldGainFail,
		StealNumberPop,
		StealCashBounce,
		StealCashExplode,
		Confetti,
		TreasureChestExplosion,
		TreasureChestCashCount,
		CashKingBarChange,
		CashKingBarStars,
		SpinBarFill,
		WheelButtonPressFail,
		AttackReturn,
		WheelWinCashMedium,
		WheelWinCashLarge,
		FoundCashKing,
		FlyToOtherIsland,
		DailyLeverRelease,
		IslandDown,
		IslandUp,
		NotEnoughCash,
		PaytableZoom,
		StarBounce,
		StealIslandZoom,
		StealReturnToWheel,
		AttackSparksBlowOut,
		AttackCannonRotate,
		AttackSparkLoop,
		AttackSparksStart,
		AvatarShow,
		DailyFreeCoinSpinLoop,
		TreasureChestReadyShake,
		TreasureChestZoom,
		TreasureBreakTheLockShow,
		ScrollOpen,
		ScrollClose,
		PremiumPurchaseSpins,
		PremiumPurchaseCash,
		WheelStop1,
		WheelStop2,
		WheelStop3,
		WheelStop4,
		WheelStop5,
		DailySlotWin,
		DailySlotBigWin,
		DailySlotInsertCoin,
		DailySlotCoinFly,
		ArriveToIsland,
		FlagDrop,
		OpenMap,
		MapDrop1,
		MapDrop2,
		ShipSail,
		DailyCoinsDrop,
		WheelButtonRelease,
		StealTrumpetsPositive,
		StealTrumpetsBroken,
		SlotCoinsDrop,
		StealBadgeEffect,
		TopMenuShow,
		TopMenuHide,
		TopMenuChange,
		CompletedIslandsCashClaim,
		CompletedIslandsCoinHit,
		CompletedIslandsButtonClick,
		CompletedIslandsBuyPirate,
		CompletedIslandsPirateLand,
		WheelSwitchRegularSliceChange,
		WheelSwitchCenterIn,
		WheelSwitchCenterOut,
		WheelSwitchTopIn,
		WheelSwitchTopOut,
		WheelSwitchBottomIn,
		WheelSwitchBottomOut,
		WheelSwitchSpecialSlicePre,
		WheelSwitchSpecialSliceSlam,
		WheelSwitchSpecialSlicePost,
		WheelSwitchBaseOpening,
		InkyAttackExitInky,
		InkyAttackExitTentacles,
		InkyAttackExitWater,
		InkyGotShield,
		InkyGotSteal,
		InkyGotSpins,
		InkyEntranceInky,
		InkyEntranceTentacles,
		InkyEntranceWater,
		InkyExitInky,
		InkyExitTentacles,
		InkyExitWater,
		InkyNewsAttack,
		InkySmilesInIdle,
		AvatarChestAppears,
		AvatarChestOpens,           
		AvatarPopoutFromChest,      
		AvatarDisappear,            
		AvatarListed,               
		DuplicateBarFill,
		DuplicateBarFull,
		DuplicateBucketAppear,
		WoodenChestArrive,
		WoodenChestCash,
		WoodenChestChestOpen1,
		WoodenChestChestOpen2,
		WoodenChestDailyCoin,
		WoodenChestShield,
		WoodenChestSpins,
		WoodenChestStar,
		BottleGlassBreak,  
		GodSound,
		PickaxeEnter,
		PickaxeImpact,
		PowerUpStoreClose,
		PowerUpStoreOpen,
		BottleJump,
		CashGiftClaimed,
		SpinsGiftClaimed,
		DailyCoinGiftClaimed,
		ShieldGiftClaimed,
		CantClaimShieldGift,
		ItemsDisappearPoof,
		ChestDisappearWoop,
		ButtonRingIconUnlock,
		SpecialWheelIconsChange,
		ChristmasTournamentSkullAppear,
		ChristmasTournamentSkullFlight,
		ChristmasTournamentSkullBounce,
		ChristmasTournamentCounterTick,
		ChristmasPrizesAppear,
		ChristmasPrizeBeginFlight,
		ChristmasPrizesCameToGiftBox,
		ChristmasTournamentPopupOpen,
		ChristmasTournamentPopupClose,
		GenericTournamentSkullAppear,
		GenericTournamentPopupOpen,
		WheelBetMultiplierGolden,
		WheelBetMultiplierPlusMinusButton,
		WheelBetMultiplierWheelUpdateSound,
		WheelBetMultiplierWheelUpdateSoundShort,
		StealRevealCashKing,
		StealRevealPlayer,
		DailyWheelRare,
		DailyWheelRegular,
	}
	
	/// <summary>
	/// Indexed by (int)SoundFXType; an entry left null plays nothing and has length 0.
	/// </summary>
	[HideInInspector] public AudioClip[] SoundFX;
	public AudioClip DayMusic;
	
	private AudioSource _fxAudioSource;
	private AudioSource _fxLooperAudioSource;
	private AudioSource _mainAudioSource;

	public float DefaultAudioVolume = 1f;
	public float DefaultMusicVolume = 0.5f;
	
	/// <summary>
	/// Current levels; Start applies MusicVolume, and PlayFX stays silent while AudioVolume is 0 or
	/// below.
	/// </summary>
	public float AudioVolume;
	public float MusicVolume;

	/// <summary>
	/// Saved by TurnOffMusic; if TurnOffMusic never ran, a restore sets the music to 0.
	/// </summary>
	private float _previousMusicVolume;

	/// <summary>
	/// Set only at the end of Start, so PlayFX(SoundFXType) does nothing until the music has
	/// started.
	/// </summary>
	private bool _isInit = false;
	
	/// <summary>
	/// The setters, PlayFX and the Stop methods all dereference the sources created here.
	/// </summary>
	public override void Init ()
	{
		_mainAudioSource = GetComponent<AudioSource>();

		_fxAudioSource = CreateAudioSource("FX source");
		_fxLooperAudioSource = CreateAudioSource("FX loop source");
		// Only this source loops; the other one plays effects once, so just one looping effect can
		// sound at a time.
		_fxLooperAudioSource.loop = true;
	}

	protected void Start()
	{
		// If GameManager isn't ready at Start, music never starts and _isInit stays false, leaving
		// PlayFX silent.
		if (!this || !gameObject || !GameManager.Instance.IsInit)
		{
			return;
		}

		_mainAudioSource.volume = MusicVolume;
		_mainAudioSource.clip = DayMusic;
		_mainAudioSource.Play();

		_isInit = true;
	}
	
	private AudioSource CreateAudioSource(string gameObjName)
	{
		GameObject obj = new GameObject(gameObjName);
		AudioSource audioSource = obj.AddComponent<AudioSource>();
		// Parented under the manager so the child sources share its lifetime.
		obj.transform.parent = transform;
		return audioSource;
	}

	public void TurnOffMusic()
	{
		// Calling this twice saves the muted 0 on the second call; for example, at 0.5 the first
		// call saves 0.5, the second saves 0, and a restore then gives 0.
		_previousMusicVolume = MusicVolume;

		SetMusicVolume(0f);
	}

	public void RestorePreviousMusicVolume()
	{
		SetMusicVolume(_previousMusicVolume);
	}

	public void SetMusicVolume(float f)
	{
		MusicVolume = f;
		_mainAudioSource.volume = MusicVolume;
	}
	
	public void SetAudioVolume(float f)
	{
		AudioVolume = f;		
		_fxAudioSource.volume = AudioVolume;
		_fxLooperAudioSource.volume = AudioVolume;

		// Effect volume is also pushed to FireworksAudioManager.
		FireworksAudioManager.Instance.UpdateVolume();
	}

	public void SetVolumes(float audioVol, float musicVol)
	{
		// NaN falls back to the defaults; for example, (NaN, 0.3) becomes (1, 0.3).
		if (float.IsNaN(audioVol))
		{
			audioVol = DefaultAudioVolume;
		}

		if (float.IsNaN(musicVol))
		{
			musicVol = DefaultMusicVolume;
		}

		SetAudioVolume(audioVol);
		SetMusicVolume(musicVol);
	}

	public void PlayFX(SoundFXType toPlay, bool isLoop = false, float delay = 0f, float pitch = 1f)
	{
		if (!_isInit)
		{
			return;
		}

		// Out-of-range enum values are dropped here instead of throwing on the array index.
		if (AudioVolume <= 0f || !GameManager.Instance.IsInit || SoundFX.Length <= (int)toPlay || (int)toPlay < 0)
		{
			return;
		}

		AudioClip clip = SoundFX[(int)toPlay];

		if (clip == null)
		{
			return;
		}

		// A new looping clip replaces any loop already playing.
		if (isLoop)
		{
			_fxLooperAudioSource.clip = clip;
			_fxLooperAudioSource.pitch = pitch;
			_fxLooperAudioSource.Play();
		}
		else
		{
			_fxAudioSource.pitch = pitch;
			// A delayed play assigns the shared clip, so it replaces any pending delayed play;
			// immediate plays use PlayOneShot and can overlap.
			if (delay > 0)
			{
				_fxAudioSource.clip = clip;
				_fxAudioSource.PlayDelayed(delay);
			}
			else
			{
				_fxAudioSource.PlayOneShot(clip);
			}
		}
	}

	public float GetFXLength(SoundFXType toGet)
	{
		AudioClip clip = SoundFX[(int)toGet];
		if (clip == null)
		{
			return 0f;
		}
		return clip.length;
	}
	
	public void StopAllFX()
	{
		_fxAudioSource.Stop();
		_fxLooperAudioSource.Stop();
	}

	public void StopFXLoop()
	{
		_fxLooperAudioSource.Stop();
	}
	
	private void PlayFX(AudioClip clip)
	{
		if (AudioVolume <= 0f || !GameManager.Instance.IsInit)
		{
			return;
		}

		_fxAudioSource.PlayOneShot(clip);
	}

	/// <summary>
	/// The returned promise resolves once both volumes reach their targets.
	/// </summary>
	public Smackware.Promises.Promise SetVolumesSmooth(float sfxVol, float musicVol, float duration)
	{
		var promise = new Smackware.Promises.Promise();

		StartCoroutine(SetVolumesSmoothCoro(sfxVol, musicVol, duration, promise));

		return promise;
	}

	private IEnumerator SetVolumesSmoothCoro(float sfxVol, float musicVol, float duration, Smackware.Promises.Promise promise)
	{
		float startTime = Time.time;

		float startSfxVol = AudioVolume;
		float startMusicVol = MusicVolume;

		float elapsed;

		// A do-while always applies at least one step; for example, fading 1 to 0 over 2 seconds
		// gives t 0.5 and volume 0.5 after 1 second.
		do 
		{
			elapsed = Time.time - startTime;
			var t = elapsed / duration;

			float currentSfxVol = Mathf.Lerp(startSfxVol, sfxVol, t);
			float currentMusicVol = Mathf.Lerp(startMusicVol, musicVol, t);

			// Each step goes through SetVolumes, so the fireworks volume follows the fade every
			// frame.
			SetVolumes(currentSfxVol, currentMusicVol);

			yield return null;

		} while (elapsed < duration);


		// Sets the exact targets, since the last loop step can stop just short of t = 1.
		SetVolumes(sfxVol, musicVol);

		promise.Resolve();
	}
}
