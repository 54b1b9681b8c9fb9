/*
 * Flies a pirate object along a three-point iTween path: from its position, through a point offset
 * by MidPointOffset, to a target. At the same time, a ValueToTween from 0 to 1 over the same
 * MoveTime drives its z rotation through ZRotationOverTime, scaled by MaxZRotation. Init must run
 * first, because it adds that tween and fills the shared static move arguments. Only one animation
 * is tracked at a time, since each Animate call replaces the transform, callback and path.
 */
using System;
using System.Collections;
using MideRel;
using UnityEngine;

public class PirateBuyAnimation : JellySingleton<PirateBuyAnimation, PirateBuyAnimation>
{
	public AnimationCurve ZRotationOverTime;
	public Vector2 MidPointOffset = new Vector2(50f, 50f);
	public iTween.EaseType MoveEase = iTween.EaseType.easeInBack;
	public float MoveTime = 2f;
	public float MaxZRotation = 45f;
	public float SoundPlayTimePercent = 0.75f;

	private Action<GameObject> _onCompletePirateAnimationCallback;
	private ValueToTween _rotationTween;
	private Transform _transform;
	private bool _didPlaySound;

	private static readonly Hashtable _moveArgs = new Hashtable();

	public override void Init()
	{
		_rotationTween = gameObject.AddComponent<ValueToTween>();
		_rotationTween.OnValueChanged += OnRotationChanged;

		_moveArgs["movetopath"] = false;
		_moveArgs["oncompletetarget"] = gameObject;
		// iTween calls OnCompleteAnimation by name on this singleton's object, which then passes
		// the animated pirate to the callback.
		_moveArgs["oncomplete"] = "OnCompleteAnimation";
	}

	private void OnCompleteAnimation()
	{
		if (_onCompletePirateAnimationCallback != null)
		{
			_onCompletePirateAnimationCallback(_transform.gameObject);
		}
	}

	private void OnRotationChanged(float currentValue)
	{
		float zRotation = ZRotationOverTime.Evaluate(currentValue);
		_transform.localEulerAngles = new Vector3(0f, 0f, zRotation*MaxZRotation);

		// The landing sound plays once per animation, when the tween value first reaches
		// SoundPlayTimePercent.
		if (!_didPlaySound && currentValue >= SoundPlayTimePercent)
		{
			if (AudioManager.Instance != null)
			{
				AudioManager.Instance.PlayFX(AudioManager.SoundFXType.CompletedIslandsPirateLand, false, 0f, 1f);
			}
			_didPlaySound = true;
		}
	}

	public void Animate(GameObject pirate, Vector3 targetPosition, Action<GameObject> callback = null)
	{
		_onCompletePirateAnimationCallback = callback;
		_transform = pirate.transform;
		_didPlaySound = false;

		var pathArray = new[]
		               {
						   _transform.position,
						   _transform.position + new Vector3(MidPointOffset.x, MidPointOffset.y),
						   targetPosition
					   };

		_moveArgs["path"] = pathArray;
		_moveArgs["easetype"] = MoveEase;
		_moveArgs["time"] = MoveTime;

		iTween.MoveTo(pirate, _moveArgs);
		_rotationTween.Play(0, 1, MoveTime, Easing.EaseType.OutBack);
	}
}
