/*
 * Shows the player's spin count on a bar whose fill is the sprite texture's x offset.
 * UpdateSpinsBarVisual maps spins over the max to an offset from 0 to 0.5, slides the bubble
 * particles along left, center and right points, and starts ChangeBar. ChangeBar waits for wheel
 * animations, then tweens the offset through ValueToTween into OnTweenValueChanged. The same
 * method writes GameManager.Spins, which the timer text, SpinStarted and GetTimeForFullSpins read.
 * The max, tick duration and tick amount come from the login variables, and powerup calls can
 * override them until reset. Timer text refreshes every second after ShowNextSpinTimer and on each
 * localization change.
 */
using System;
using System.Collections;
using I2.Loc;
using MideRel;
using MideRel.Extensions;
using PirateKings.Managers.Analytics;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(ValueToTween))]
public class SpinBar : JellySingleton<SpinBar, SpinBar>
{
	#region Constants

	/// <summary>
	/// Used as the shown max while the tutorial's FakeMaxSpins is set.
	/// </summary>
	public const int FAKE_SPINS = 30;
	private const string SPINS_TEXT_FORMAT = "{0}/{1}";
	/// <summary>
	/// Under an hour, total minutes and seconds are shown, so 125 s gives "02:05"; from an hour up
	/// the hour format is used, so 3725 s gives "1:02:05".
	/// </summary>
	private const string NEXT_SPIN_TIME_FORMAT = "{0:D2}:{1:D2}";
	private const string NEXT_SPIN_TIME_HOUR_FORMAT = "{0}:{1:D2}:{2:D2}";

	#endregion

	#region Public fields

	public Vector3 CenterBarLocation;
	public TextMeshProUGUI SpinsTimeText;
	public Vector3 LeftBarLocation;
	public Vector3 RightBarLocation;
	public ParticleSystem SpinUsedBubbleParticles;
	public exSpriteFont SpinsText;
	public Renderer Sprite;

	public Color32 NoSpinsColor = Color.red;

	public float NoSpinsEffectColorSwitchDelay = 0.2f;
	public int NoSpinsEffectNumberOfSwitches = 3;
	public float NoSpinsEffectScale = 0.1f;

	#endregion

	#region Properties

	/// <summary>
	/// Spins granted per tick and shown in the timer text: the login tick amount plus any powerup
	/// extra.
	/// </summary>
	public int ExtraSpinsAmount
	{
		get;
		private set;
	}

	/// <summary>
	/// Current capacity; a powerup can replace it, and _defaultMaxSpins keeps the login value for
	/// ResetPowerupCapacity.
	/// </summary>
	public int MaxSpins
	{
		get;
		private set;
	}

	public int NextSpinSeconds
	{
		get;
		private set;
	}

	#endregion
	
	#region Serialized Fields
	
	//--Powerup--//
	[SerializeField]
	private Texture2D _spinsCapPowerupBarTexture;

	[SerializeField]
	private Texture2D _regularSpinBarTexture;

	[SerializeField]
	private Texture2D _spinsCapPowerupSpinBarBubblesTexture;

	[SerializeField]
	private Texture2D _regularSpinBarBubblesTexture;

	[SerializeField]
	private Texture2D _spinsCapPowerupSpinBarBubblesSecondaryTexture;

	[SerializeField]
	private Texture2D _regularSpinBarBubblesSecondaryTexture;

	//--Powerup--//

	[SerializeField]
	private ParticleSystem SpinUsedSecondaryBubbleParticles;
	
	#endregion
	
	#region Private fields

	//--Powerup--//
	
	private ParticleSystemRenderer _spinBarParticlesRenderer;
	private ParticleSystemRenderer _spinBarSecondaryParticlesRenderer;
	
	//--Powerup--//

	private Material _material;
	/// <summary>
	/// Only x is used; it mirrors the texture offset so the next tween starts from the current
	/// fill.
	/// </summary>
	private Vector2 _materialOffset;
	private DateTime _nextSpinReceiveTime;
	private Vector2 _spinsTextBaseScale;
	private ValueToTween _valueToTween;
	/// <summary>
	/// The first ChangeBar sets the offset at once instead of tweening, so the bar does not animate
	/// in from zero.
	/// </summary>
	private bool _isInit;
	private int _defaultMaxSpins;
	private Action _spinBarGoesOutEndCallback;
	
	/// <summary>
	/// Saved by SetNewTimeToPlay and restored by ReturnOldTimeToPlay.
	/// </summary>
	private float _oldTimeToPlay;
	private float _oldBarMovementSpeed;

	#endregion
	
	public float BarMovementSpeed = 10;

	public override void Init()
	{
	}

	protected void Awake()
	{
		// Renderer.material gives this renderer its own material instance, so texture swaps and
		// offsets affect only this bar.
		_material = Sprite.material;
		_spinsTextBaseScale = SpinsText.scale;
		
		//--Powerup--//
		_spinBarParticlesRenderer = SpinUsedBubbleParticles.GetComponent<ParticleSystemRenderer>();
		_spinBarSecondaryParticlesRenderer = SpinUsedSecondaryBubbleParticles.GetComponent<ParticleSystemRenderer>();
		//--Powerup--//

		_valueToTween = GetComponent<ValueToTween>();
		_valueToTween.OnValueChanged += OnTweenValueChanged;

		JellySingletonHolder<IWheel, Wheel>.Instance.OnFinishSpin += OnFinishSpin;
		SubscribeToLocalizeEvent();

		LoginResponse loginResponse = LoginResponseContainer.LoginResponse;
		// Applies the login values early; Initialize applies them again from the response it
		// receives.
		SetVariables(loginResponse.Variables);
	}

	private void SetVariables(ClientABVariables abVariables)
	{
		MaxSpins = abVariables.max_spins;
		_defaultMaxSpins = abVariables.max_spins;
		NextSpinSeconds = abVariables.spin_tick_duration_seconds;
		ExtraSpinsAmount = abVariables.spin_tick_amount;
	}
	
	public void AddExtraSpinsAmount(int extraSpins)
	{
		ClientABVariables abVariables = LoginResponseContainer.LoginResponse.Variables;
		// The extra is added to the login base rather than accumulated, so two calls with 5 both
		// leave base plus 5.
		ExtraSpinsAmount = abVariables.spin_tick_amount + extraSpins;
	}

	public void ResetExtraSpins()
	{
		ClientABVariables abVariables = LoginResponseContainer.LoginResponse.Variables;
		ExtraSpinsAmount = abVariables.spin_tick_amount;
	}

	public void SetPowerupCapacity(int newCapacity)
	{
		MaxSpins = newCapacity;
	}

	public void SwitchToSpinsCapTexture()
	{
		_spinBarParticlesRenderer.material.mainTexture = _spinsCapPowerupSpinBarBubblesTexture;
		_spinBarSecondaryParticlesRenderer.material.mainTexture = _spinsCapPowerupSpinBarBubblesSecondaryTexture;
		_material.mainTexture = _spinsCapPowerupBarTexture;
	}

	public void SwitchToRegularTexture()
	{
		_spinBarParticlesRenderer.material.mainTexture = _regularSpinBarBubblesTexture;
		_spinBarSecondaryParticlesRenderer.material.mainTexture = _regularSpinBarBubblesSecondaryTexture;
		_material.mainTexture = _regularSpinBarTexture;
	}

	public void SetNewTimeToPlay(float timeToPlay, float barMovementSpeed)
	{
		// Current values are saved for ReturnOldTimeToPlay; a second call before returning
		// overwrites what was saved.
		_oldBarMovementSpeed = BarMovementSpeed;
		BarMovementSpeed = barMovementSpeed;
		
		_oldTimeToPlay = _valueToTween.TweenTime;
		_valueToTween.TweenTime = timeToPlay;
	}
	
	public void PlaySpinBarExitEffect(Action endCallback)
	{
		// The callback runs once, when the tween toward offset 0 completes, and the handler then
		// removes itself.
		_spinBarGoesOutEndCallback = endCallback;
		
		// Removing before adding prevents a double subscription if the exit effect is replayed.
		_valueToTween.OnTweenComplete -= OnBarTweenComplete;
		_valueToTween.OnTweenComplete += OnBarTweenComplete;
		StartCoroutine(ChangeBar(0));
	}
	
	public void ReturnOldTimeToPlay()
	{
		BarMovementSpeed = _oldBarMovementSpeed;
		
		_valueToTween.TweenTime = _oldTimeToPlay;
	}

	private void OnBarTweenComplete()
	{
		_valueToTween.OnTweenComplete -= OnBarTweenComplete;
		
		_spinBarGoesOutEndCallback.SafeInvoke();
	}

	public void ResetPowerupCapacity()
	{
		MaxSpins = _defaultMaxSpins;
	}

	private void SubscribeToLocalizeEvent()
	{
		LocalizationManager.OnLocalizeEvent -= UpdateNextSpinTime;
		LocalizationManager.OnLocalizeEvent += UpdateNextSpinTime;
	}

	private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
	{
		// Spin rewards always refresh the bar; other results refresh it only outside the tutorial,
		// and only when a TutorialManager exists.
		if (resultEconomy.EconomyType == WheelEconomyType.Spins)
		{
			UpdateSpinsBarVisual(CkmClient.LatestPlayerImage.Spins);
		}
		else if (TutorialManager.Instance != null && !TutorialManager.Instance.InTutorial)
		{
			UpdateSpinsBarVisual(CkmClient.LatestPlayerImage.Spins);
		}
	}

	private IEnumerator ChangeBar(float targetOffset)
	{
		// Holds the bar still until the wheel animation manager reports that no animation is
		// playing.
		while (JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.IsPlaying())
		{
			yield return new WaitForEndOfFrame();
		}
		if (!_isInit)
		{
			_isInit = true;
			// Calls the change handler directly, so the texture jumps straight to the target.
			_valueToTween.OnValueChanged(targetOffset);
			yield break;
		}

		_valueToTween.Stop();
		// Duration grows with distance: moving from 0.1 to 0.4 at speed 10 takes 0.3 × 10 = 3 s.
		_valueToTween.Play(_materialOffset.x, targetOffset, Mathf.Abs(targetOffset - _materialOffset.x) * BarMovementSpeed, Easing.EaseType.EaseInOutCubic, 0f, true);
	}
	
	public void Initialize(LoginResponse response)
	{
		SetVariables(response.Variables);
		UpdateNextSpinTime();
		
		// Draws first with GameManager's count, then again with the server player state;
		// ShowNextSpinTimer also redraws.
		UpdateSpinsBarVisual(JellySingletonHolder<GameManager, GameManager>.Instance.Spins);
		if (TutorialManager.Instance.ShowSpinBarTimer)
		{
			ShowNextSpinTimer(response.PlayerState.Spins);
		}
		else
		{
			HideNextSpinTimer();
			UpdateSpinsBarVisual(response.PlayerState.Spins);
		}
	}
	
	private void SetNextSpinReceiveTime(int nextSpinClaimSeconds)
	{
		// The milliseconds are dropped, so a time of x:05.730 becomes x:05.000.
		_nextSpinReceiveTime = DateTime.Now.AddSeconds(nextSpinClaimSeconds);
		// Spin ignoring milliseconds
		_nextSpinReceiveTime = _nextSpinReceiveTime.AddMilliseconds(-_nextSpinReceiveTime.Millisecond);
	}

	public void ShowNextSpinTimer(int numberOfSpins)
	{
		UpdateSpinsBarVisual(numberOfSpins);

		// Runs by method name, first after 0.1 s and then every second; each call schedules
		// another repeat.
		InvokeRepeating("UpdateNextSpinTime", 0.1f, 1);
	}

	private void HideNextSpinTimer()
	{
		SpinsTimeText.text = string.Empty;
	}

	public TimeSpan GetTimeForFullSpins()
	{
		ClientABVariables abVariables = LoginResponseContainer.LoginResponse.Variables;
		int spinTickDurationSeconds = abVariables.spin_tick_duration_seconds;
		int spinTickAmount = abVariables.spin_tick_amount;
		int spinsToMax = MaxSpins - JellySingletonHolder<GameManager, GameManager>.Instance.Spins;
        float ticksToMax = Mathf.Ceil((float)spinsToMax / spinTickAmount);
        // Example: max 50, spins 20, 5 per tick, 3600 s ticks and 1200 s left: 30 spins need 6
        // ticks, and 6 × 3600 − (3600 − 1200) = 19200 s. A count above the max gives a negative
        // span.
        return TimeSpan.FromSeconds((ticksToMax * spinTickDurationSeconds) - (spinTickDurationSeconds - JellySingletonHolder<GameManager, GameManager>.Instance.NextSpinTime.TotalSeconds));
    }

	private void UpdateNextSpinTime()
	{
		// Guards calls from the localization event or the repeating invoke while no GameManager
		// instance exists.
		if (JellySingletonHolder<GameManager, GameManager>.Instance == null)
		{
			return;
		}

		if (JellySingletonHolder<GameManager, GameManager>.Instance.Spins < MaxSpins)
		{
			UpdateSpinBarTextWithTimer();
		}
		else
		{
			UpdatSpinBarTextNoTimer();
		}
	}

	private void UpdateSpinBarTextWithTimer()
	{
		TimeSpan timespan = JellySingletonHolder<GameManager, GameManager>.Instance.NextSpinTime;

		string timerText = timespan.TotalMinutes < 60
							? string.Format(NEXT_SPIN_TIME_FORMAT, (int)timespan.TotalMinutes, timespan.Seconds)
							: string.Format(NEXT_SPIN_TIME_HOUR_FORMAT, timespan.Hours, timespan.Minutes, timespan.Seconds);


		// SpinsInFormat receives the per-tick amount and the timer string.
		string spinBarText = string.Format(PirateKingStrings.Formats.SpinsInFormat, ExtraSpinsAmount, timerText);
		SpinsTimeText.text = spinBarText;

	}

	private void UpdatSpinBarTextNoTimer()
	{
		// If the next spin time reached 0, we'll start the next spin time update
		JellySingletonHolder<GameManager, GameManager>.Instance.UpdateNextSpinClaimTime(LoginResponseContainer.LoginResponse.Variables.spin_tick_duration_seconds - 1);

		// With max 50, 57 spins shows a "+" with 7 and exactly 50 shows the full-bar word.
		int extraSpins = JellySingletonHolder<GameManager, GameManager>.Instance.Spins - MaxSpins;

		string extraSpinsString;

		if (extraSpins > 0)
		{
			extraSpinsString = string.Format("+"+PirateKingStrings.Formats.ExtraSpinsFormat, extraSpins);
			SpinsTimeText.text = extraSpinsString;
		}
		else
		{
			extraSpinsString = PirateKingStrings.SimpleWords.FullSpinBar;
			SpinsTimeText.text = extraSpinsString;
		}

	}

	private void OnTweenValueChanged(float currentValue)
	{
		_materialOffset.x = currentValue;
		// Only x changes, so the bar scrolls horizontally.
		_material.SetTextureOffset("_MainTex", _materialOffset);
	}

	public void SpinStarted()
	{
		// while in tutorial we don't treat the server spins
		if (TutorialManager.Instance != null && TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.Ended)
		{
			// In the tutorial only the local count drops, by one whatever the bet, and the server
			// image is left unchanged.
			UpdateSpinsBarVisual(--JellySingletonHolder<GameManager, GameManager>.Instance.Spins);
		}
		else
		{
			if (JellySingletonHolder<GameManager, GameManager>.Instance.Spins > 0)
			{
				int serverUpdatedSpins= CkmClient.LatestPlayerImage.Spins;

				// The current bet's spin cost is subtracted from the server image; a negative
				// result is discarded, leaving the image as it was.
				int updatedSpins = serverUpdatedSpins - JellyServiceLocator.WheelBetsController.CurrentWheelBetMultiplier.SpinsCost;


                if(updatedSpins >= 0 )
				    CkmClient.LatestPlayerImage.Spins = updatedSpins;
			}

            UpdateSpinsBarVisual(CkmClient.LatestPlayerImage.Spins);

			// Repeats the GameManager write that UpdateSpinsBarVisual already made, with the same
			// server value.
			JellySingletonHolder<GameManager, GameManager>.Instance.Spins = CkmClient.LatestPlayerImage.Spins;
		}

		// Bubbles appear only while the server image reports some spins.
		if (CkmClient.LatestPlayerImage.TotalSpins > 0)
		{
			SpinUsedBubbleParticles.Play();
		}
	}

	public int MaxDisplayedSpins
	{
		get
		{
			return TutorialManager.Instance.FakeMaxSpins ? FAKE_SPINS : MaxSpins;
		}
	}

	public int CurrentSpins
	{
		get
		{
			return JellySingletonHolder<GameManager, GameManager>.Instance.Spins;
		}
	}

	public void UpdateSpinsBarVisual(int numberOfSpins)
	{
		// Taken before GameManager.Spins is overwritten: server 40 and local 35 pass 5 to
		// GUIManager.
		int spinsToAdd = CkmClient.LatestPlayerImage.Spins - JellySingletonHolder<GameManager, GameManager>.Instance.Spins;
		JellySingletonHolder<GameManager, GameManager>.Instance.Spins = numberOfSpins;
		// Example: 25 of 50 gives progress 0.5 and offset 0.25; 75 of 50 clamps to 1 and offset
		// 0.5.
		float progress = Mathf.Clamp((float)numberOfSpins / (TutorialManager.Instance.FakeMaxSpins ? FAKE_SPINS : MaxSpins), 0f, 1f);
		float targetOffset = progress * .5f;
		
		// The bubbles follow the fill: progress 0.25 sits halfway from left to center, and 0.75
		// halfway from center to right.
		if (progress < .5f)
		{
			SpinUsedBubbleParticles.gameObject.transform.localPosition = Vector3.Lerp(LeftBarLocation, CenterBarLocation, progress * 2);
		}
		else
		{
			SpinUsedBubbleParticles.gameObject.transform.localPosition = Vector3.Lerp(CenterBarLocation, RightBarLocation, (progress - .5f) * 2);
		}

		// Coroutines cannot start on an inactive object, so only the offset is stored and the next
		// ChangeBar tweens from it.
		if (gameObject.activeInHierarchy)
		{
			StopCoroutine("ChangeBar");
			StartCoroutine(ChangeBar(targetOffset));
		}
		else
		{
			_materialOffset.x = targetOffset;
		}

		// The count is clamped for display, so 60 of 50 reads "50/50".
		SpinsText.text = string.Format(SPINS_TEXT_FORMAT, Mathf.Clamp(numberOfSpins,0,MaxDisplayedSpins) , MaxDisplayedSpins);
		SpinsText.Commit();
        // spins for later
        JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateSpins(numberOfSpins, spinsToAdd);
	}

	private void OpenCashPremiumShop()
	{
		// Ignored during the tutorial; the store opens with SpinBar as the analytics source.
		if (!TutorialManager.Instance.InTutorial)
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSpinPremiumStore(PremiumStoreAnalytics.OpenStoreButton.SpinBar.ToString());
		}
	}

	public IEnumerator PlayNoMoreSpinsEffect()
	{
		// Each switch waits twice the delay, so the defaults of 3 switches at 0.2 s take 1.2 s;
		// the text's scale is multiplied by NoSpinsEffectScale while red.
		for (int switchId = 0; switchId < NoSpinsEffectNumberOfSwitches; switchId++)
		{
			SpinsText.topColor = SpinsText.botColor = Color.red;
			SpinsText.scale = _spinsTextBaseScale * NoSpinsEffectScale;
			yield return new WaitForSeconds(NoSpinsEffectColorSwitchDelay);
			SpinsText.topColor =SpinsText.botColor = Color.white;
			SpinsText.scale = _spinsTextBaseScale;
			yield return new WaitForSeconds(NoSpinsEffectColorSwitchDelay);
		}
	}

	protected override void OnDestroy()
	{
		// Removes the localization handler before base cleanup runs.
		UnsubscribeToLocalizeEvent();

		base.OnDestroy();
	}

	private void UnsubscribeToLocalizeEvent()
	{
		LocalizationManager.OnLocalizeEvent -= UpdateNextSpinTime;
	}

	private CKMClient CkmClient
	{
		get
		{
			return JellyServiceLocator.CkmClient;
		}
	}
}
