/*
 * Animates a shield prize from the wheel up to the GUI shield row. Play shows the object, runs the
 * "Out" clip and then tweens position and scale toward the shield slot. When the move ends, or a
 * shield arrives from a wooden chest, a gained shield plays a success sound. Otherwise the
 * top-right menu bumps, and the code either reports the shield at max or drops it to the water,
 * splashes and resets. _isMoveTweenPlaying spans each move and fall, so IsPlaying covers the whole
 * sequence. An event bus subscription made in Awake and removed in OnDestroy lets the send-forth
 * flow's outcome reset or drop the shield.
 */
using System.Collections;
using MideRel;
using UnityEngine;

[RequireComponent(typeof(MoveTween))]
[RequireComponent(typeof(ScaleTween))]
public class ShieldAnimation : WheelAnimation
{
	#region Public fields

	public float MoveTime = 1f;
	public Vector3 MinimizedScale;
	public float FallTime = 1.3f;
	public float zDistance = 45;
	public Vector3 FallOffset;
	public Transform ShieldObject;

	#endregion

	#region Private fields

	private const string OUT_ANIMATION = "Out";
	private const string ROTATE_ANIMATION = "Rotate";

	/// <summary>
	/// Set when a move or fall starts; cleared on arrival at the top bar or after the splash wait.
	/// </summary>
	private bool _isMoveTweenPlaying;
	private MoveTween _moveTween;
	private ScaleTween _scaleTween;

	#endregion
	
	#region Unity methods

	protected void Awake()
	{
		_moveTween = GetComponent<MoveTween>();
		_scaleTween = GetComponent<ScaleTween>();

		SubscribeToHandleForthShiledFinishedFlow();
	}

	#endregion

	#region Private methods

	private void SubscribeToHandleForthShiledFinishedFlow()
	{
		// Removing before adding keeps exactly one subscription even if this runs more than once.
		JellyServiceLocator.GameplayEventBus.SendForthShieldFlowFinished -= HandleSendForthShiledFlowFinished;
		JellyServiceLocator.GameplayEventBus.SendForthShieldFlowFinished += HandleSendForthShiledFlowFinished;
	}

	#endregion
	
	#region Public methods

	public void OnMovedToTopBar()
	{
		_isMoveTweenPlaying = false;

		// When the wheel reports that no shield was added, the max-shields path runs instead of
		// the success sound.
		if (!JellySingletonHolder<IWheel, Wheel>.Instance.AddedShield)
		{
			OnShieldsAtMax();
		}
		else
		{
			// play ka-ching
			JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(
				AudioManager.SoundFXType.ShieldGainSuccess);
		}
	}

	public void OnRecivedFromWoodenChest()
	{
		int lastShieldIndex = JellySingletonHolder<GUIManager, GUIManager>.Instance.Shields.Length - 1;
		// Read before UpdateShields runs, so it reflects the row before the new count is shown; an
		// already active last slot takes the max path.
		bool isLastActive = JellySingletonHolder<GUIManager, GUIManager>.Instance.Shields[lastShieldIndex].gameObject.activeSelf;
		CKMClient client = JellyServiceLocator.CkmClient;

		JellySingletonHolder<GUIManager, GUIManager>.Instance.UpdateShields(client.LatestPlayerImage.Shields, !isLastActive);

		if (isLastActive)
		{
			// Places the shield at the top-bar slot at 0.3 scale, so the fall that OnShieldsAtMax
			// may start begins there.
			gameObject.SetActive(true);
			gameObject.transform.position = GetMoveTarget();
			gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
			
			OnShieldsAtMax();
		}
		else
		{
			// play ka-ching
			JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(
				AudioManager.SoundFXType.ShieldGainSuccess);
		}
	}
	
	private void OnShieldsAtMax()
	{
		JellySingletonHolder<TopRightMenu, TopRightMenu>.Instance.Bump();
		JellySingletonHolder<TopRightMenu, TopRightMenu>.Instance.Shake();

		HandleFourthShieldFeatureFlag();
	}

	private void HandleFourthShieldFeatureFlag()
	{
		var responseVariables = LoginResponseContainer.LoginResponse.Variables;
		bool isFourthShieldEnabled = responseVariables.fourth_shield_enabled;
		bool isGiftingEnabled = responseVariables.gifting_enabled;
		
		// Only when both remote flags and the saved user setting are true is the max reported; any
		// false value makes the shield fall.
		if (isFourthShieldEnabled && isGiftingEnabled && SaveManager.GetFourthShieldActiveUserCtrl())
			JellyServiceLocator.GameplayEventBus.ReportShieldAtMax();
		else
			Fall();
	}
	
	public void MoveToTopBar()
	{
		// Reassigned on every move because Fall points the same tween's callback at StartSplash.
		_moveTween.OnTweenComplete = OnMovedToTopBar;
		
		Vector3 target = GetMoveTarget();

		_moveTween.Play(target, MoveTime);
		_scaleTween.Play(MinimizedScale, MoveTime, Easing.EaseType.EaseInOutCubic);
		_isMoveTweenPlaying = true;
	}

	private Vector3 GetMoveTarget()
	{
		Vector3 targetPosition = JellySingletonHolder<GUIManager, GUIManager>.Instance.ShieldTargetPosition.position;
		// The depth is replaced by zDistance before the GUI point is converted to world space.
		targetPosition.z = zDistance;
		Vector3 target = CameraManager.GUIPointToWorldPoint(targetPosition);
		return target;
	}

	private void HandleSendForthShiledFlowFinished(bool wasShieldSent)
	{
		if (wasShieldSent)
		{
			ResetAnimation();
		}
		else
		{
			Fall();
		}
	}
	
	public void Fall()
	{
		// Keeps the shield's screen x and depth but uses screen y 0, converts back to world,
		// forces world y to 0 and adds FallOffset.
		Vector3 target = Camera.main.ScreenToWorldPoint(
			new Vector3(
				Camera.main.WorldToScreenPoint(transform.position).x,
				0,
				Camera.main.WorldToScreenPoint(transform.position).z));

		target.y = 0;
		target += FallOffset;

		_moveTween.OnTweenComplete = StartSplash;
		_moveTween.Play(target, FallTime);

		GetComponent<Animation>().Play(ROTATE_ANIMATION);
		
		_isMoveTweenPlaying = true;

		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.ShieldGainFail);
	}
	
	public override bool IsPlaying()
	{
		// True while either the base animation or a move or fall is still running, so waiters see
		// the full sequence.
		return base.IsPlaying() || _isMoveTweenPlaying;
	}
	
	private void StartSplash()
	{
		StartCoroutine(Splash());
	}

	private IEnumerator Splash()
	{
		Vector3 shieldPos = ShieldObject.position;
		// The splash is placed under the shield at height 0.3; only ShieldObject is hidden, and
		// the root stays active.
		shieldPos.y = 0.3f;
		JellySingletonHolder<WaterSplash, WaterSplash>.Instance.Play(shieldPos);
		ShieldObject.gameObject.SetActive(false);

		yield return new WaitForSeconds(JellySingletonHolder<WaterSplash, WaterSplash>.Instance.GetSplashTime());
		
		// Cleared only after the splash time, so IsPlaying stays true through the splash;
		// ResetAnimation then shows ShieldObject again.
		_isMoveTweenPlaying = false;
		ResetAnimation();
	}

	public override void ResetAnimation()
	{
		base.ResetAnimation();

		ShieldObject.gameObject.SetActive(true);
	}

	public override IEnumerator Play()
	{
		gameObject.SetActive(true);

		GetComponent<Animation>().Play(OUT_ANIMATION);

		// Waits the full Out clip length before starting the move.
		yield return new WaitForSeconds(GetComponent<Animation>()[OUT_ANIMATION].length);
		
		MoveToTopBar();
	}
	
	public override float GetAnimationLength()
	{
		// Covers the Out clip plus the move only, and leaves out any fall and splash.
		return GetComponent<Animation>()[OUT_ANIMATION].length + MoveTime;
	}

	private void OnDestroy()
	{
		UnsubscribeToHandleForthShiledFinishedFlow();
	}

	private void UnsubscribeToHandleForthShiledFinishedFlow()
	{
		JellyServiceLocator.GameplayEventBus.SendForthShieldFlowFinished -= HandleSendForthShiledFlowFinished;
	}
	
	#endregion
}
