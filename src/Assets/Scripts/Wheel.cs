using System;
using System.Collections;
using MideRel;
using MideRel.Extensions;
using PirateKings.AssetBundleManagment.IslandAssetBundlePackages;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Signals.Gameplay.Wheel;
using RSG;
using UnityEngine;

public class Wheel : JellySingleton<IWheel, Wheel>, IWheel
{
	public event Action<bool> OnSpinStarterd;
	public event Action<WheelSegmentEconomy> OnResultFxStarted;
	public event Action<WheelSegmentEconomy> OnFinishSpin;

	public int Cheat = -1;
	public float NormalSpinTime = 2f;
	public float SpinSpeed = 900f;
	public float SwitchAnimationTime = 2f;

	[SerializeField]
	private GameObject _wheelMesh;
	[SerializeField]
	private Renderer _decal;
	[SerializeField]
	private Button _button;
	[SerializeField]
	private GameObject[] _segmentObjects = new GameObject[0];

	private bool _resultReceived;
	private SpinWheelResponse _result;
	private float _angle;
	private WheelBetMultiplier _queuedEconomy;
	private Texture2D _queuedSkin;
	private Texture2D _queuedDecal;

	public bool IsSpinning { get; private set; }

	public bool AddedShield { get; private set; }

	public bool HasQueuedWheelSwitch
	{
		get { return _queuedEconomy != null; }
	}

	public SpinBar SpinBar
	{
		get { return JellySingletonHolder<SpinBar, SpinBar>.Instance; }
	}

	public GameObject WheelMesh
	{
		get { return _wheelMesh; }
	}

	private WheelSegmentMediator[] _segments
	{
		get { return Array.ConvertAll(_segmentObjects, segment => segment.GetComponent<WheelSegmentMediator>()); }
	}

	public override void Init()
	{
	}

	public void StartNormalSpin()
	{
		StartSpin(NormalSpinTime, false);
	}

	public void StartFastSpin(float minSpinTime)
	{
		StartSpin(minSpinTime, true);
	}

	private void StartSpin(float minSpinTime, bool isFastSpin)
	{
		if (IsSpinning)
		{
			return;
		}

		IsSpinning = true;
		_resultReceived = false;
		_result = null;
		SpinBar.UpdateSpinsBarVisual(GameManager.Instance.Spins - JellyServiceLocator.WheelBetsController.CurrentWheelBetMultiplier.SpinsCost);
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelSpinLoop, true);
		OnSpinStarterd.SafeInvoke(isFastSpin);
		JellyServiceLocator.GameplayContext.GetInstance<WheelSpinStartSignal>().Dispatch();
		StartCoroutine(Spin(minSpinTime));
	}

	public void ReceiveResult(SpinWheelResponse response)
	{
		_result = response;
		_resultReceived = true;
	}

	private IEnumerator Spin(float minSpinTime)
	{
		float startTime = Time.time;
		while (!_resultReceived || Time.time - startTime < minSpinTime)
		{
			SetAngle(_angle + SpinSpeed * Time.deltaTime);
			yield return null;
		}

		AudioManager.Instance.StopFXLoop();
		IsSpinning = false;
		JellyServiceLocator.InputManager.ClearModal();
		if (_result == null)
		{
			yield break;
		}

		SpinWheelResponse result = _result;
		WheelSegmentEconomy[] economies = JellyServiceLocator.WheelBetsController.CurrentWheelBetMultiplier.WheelSegmentEconomies;
		WheelSegmentEconomy economy = Array.Find(economies, e => e.SlotId == result.SlotId);
		SetAngle(-360f * Array.IndexOf(economies, economy) / economies.Length);
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelSpinEnd);

		OnResultFxStarted.SafeInvoke(economy);
		yield return StartCoroutine(PlayResult(economy, result));
		if (economy.EconomyType == WheelEconomyType.Attack || economy.EconomyType == WheelEconomyType.Steal)
		{
			// The attack or the steal plays out away from the wheel; back there, a spin that auto spin has begun finishes in its place.
			TransitionManager transitions = JellySingletonHolder<TransitionManager, TransitionManager>.Instance;
			while (!transitions.IsOnMingleScreen)
			{
				yield return null;
			}
			while (transitions.CurrentState != TransitionManager.TransitionState.Wheel || transitions.IsTransitioning)
			{
				yield return null;
			}
			if (IsSpinning)
			{
				yield break;
			}
		}

		OnFinishSpin.SafeInvoke(economy);
		JellyServiceLocator.GameplayContext.GetInstance<WheelSpinEndSignal>().Dispatch(economy);
	}

	private IEnumerator PlayResult(WheelSegmentEconomy economy, SpinWheelResponse result)
	{
		switch (economy.EconomyType)
		{
			case WheelEconomyType.Spins:
				AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSpins);
				if (result.Multiplier > 1)
				{
					JellyServiceLocator.GameplayEventBus.ReportMultipliedSpinsWin((int)economy.Parameter1 * result.Multiplier);
				}
				yield return StartCoroutine(PlayAnimation(WheelAnimationType.Spins));
				break;
			case WheelEconomyType.Shield:
				AddedShield = result.PlayerState.Shields > GameManager.Instance.Shields;
				GameManager.Instance.Shields = result.PlayerState.Shields;
				AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinShield);
				JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateShields(result.PlayerState.Shields);
				yield return StartCoroutine(PlayAnimation(WheelAnimationType.Shield));
				break;
			case WheelEconomyType.Attack:
				AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinAttack);
				AttackManager.Instance.StartAttackSequence(result, false);
				break;
			case WheelEconomyType.Steal:
				AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSteal);
				StartCoroutine(IslandManager.Instance.SetStealIslands(result.StealIslands));
				yield return StartCoroutine(PlayAnimation(WheelAnimationType.Steal));
				StartCoroutine(StealMenu.Instance.Show());
				GameManager.Instance.BeginStealSequence(false);
				break;
			default:
				JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateCash(result.PlayerState.Cash, isAnimated: true, useSound: true);
				break;
		}
	}

	private IEnumerator PlayAnimation(WheelAnimationType animationType)
	{
		IWheelAnimationManager animations = JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance;
		animations.ShowWheelAnimation(animationType);
		while (animations.IsPlaying(animationType))
		{
			yield return null;
		}
	}

	private void SetAngle(float angle)
	{
		_angle = angle % 360f;
		_wheelMesh.transform.localEulerAngles = new Vector3(0f, 0f, _angle);
	}

	public void ApplyEconomyImmediate(WheelBetMultiplier economy)
	{
		for (int i = 0; i < _segments.Length && i < economy.WheelSegmentEconomies.Length; i++)
		{
			_segments[i].ApplyEconomy(economy.WheelSegmentEconomies[i]);
		}
	}

	public void ChangeSkinImmediate(Texture2D wheelSkin, Texture2D decal)
	{
		foreach (WheelSegmentMediator segment in _segments)
		{
			segment.SetSkin(wheelSkin);
		}
		_decal.material.mainTexture = decal;
	}

	public void AdjustToIsland(PlayerIsland island, WheelBetMultiplier economy, bool immediate)
	{
		AdjustToIslandPromised(island, economy, immediate, null, null);
	}

	public void AdjustToIslandPromised(PlayerIsland island, WheelBetMultiplier economy, bool immediate, Promise<FinishIslandResponse> promise, FinishIslandResponse response)
	{
		if (immediate)
		{
			ApplyEconomyImmediate(economy);
		}
		StartCoroutine(LoadSkin(island.Level, (skin, decal) =>
		{
			if (immediate)
			{
				ChangeSkinImmediate(skin, decal);
			}
			else
			{
				_queuedEconomy = economy;
				_queuedSkin = skin;
				_queuedDecal = decal;
			}

			if (promise != null)
			{
				promise.Resolve(response);
			}
		}));
	}

	private IEnumerator LoadSkin(int islandLevel, Action<Texture2D, Texture2D> callback)
	{
		IslandWheelBundlePackage package = null;
		yield return StartCoroutine(JellyServiceLocator.ResourceManager.GetIslandData<IslandWheelBundlePackage>(islandLevel, loaded => package = loaded));
		callback(package != null ? package.WheelSkin : null, package != null ? package.WheelDecals : null);
	}

	public Nortaria.Promises.Promise PlayQueuedWheelSwitchAnimation()
	{
		Nortaria.Promises.Promise promise = SwitchWheelWithAnimation(_queuedEconomy, _queuedSkin, _queuedDecal, SwitchAnimationTime);
		_queuedEconomy = null;
		_queuedSkin = null;
		_queuedDecal = null;
		return promise;
	}

	public Nortaria.Promises.Promise SwitchWheelWithAnimation(WheelBetMultiplier economy, Texture2D wheelSkin, Texture2D decal, float duration)
	{
		var promise = new Nortaria.Promises.Promise();
		if (economy == null)
		{
			promise.Fail();
		}
		else
		{
			StartCoroutine(SwitchWheel(economy, wheelSkin, decal, duration, promise));
		}
		return promise;
	}

	private IEnumerator SwitchWheel(WheelBetMultiplier economy, Texture2D wheelSkin, Texture2D decal, float duration, Nortaria.Promises.Promise promise)
	{
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelSwitchCenterOut);
		yield return new WaitForSeconds(duration / 2f);
		ApplyEconomyImmediate(economy);
		ChangeSkinImmediate(wheelSkin, decal);
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelSwitchCenterIn);
		yield return new WaitForSeconds(duration / 2f);
		promise.Resolve();
	}

	public void ShowWheel()
	{
		_wheelMesh.SetActive(true);
	}

	public void HideWheel()
	{
		_wheelMesh.SetActive(false);
	}

	public void ShowButton()
	{
		_button.gameObject.SetActive(true);
	}

	public void HideButton()
	{
		_button.gameObject.SetActive(false);
	}

	public void SetButtonVisibility(bool isVisible)
	{
		_button.SetButtonVisibility(isVisible);
	}

	/// <summary>The first-time message was touched: the wheel shows and the first spin is pressed for the player.</summary>
	public void FirstTimeMessage()
	{
		ShowButton();
		SetButtonVisibility(true);
		_button.Press();
	}
}
