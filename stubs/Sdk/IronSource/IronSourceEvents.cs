// Stand-in for the IronSource ads SDK: the rewarded-video events the project subscribes to. As the SDK's own
// IronSourceEvents object does, it reports them on the game's frames: a shown video plays for its length, then ends.
using System;
using System.Collections;
using UnityEngine;

public class IronSourceEvents : MonoBehaviour
{
	private static IronSourceEvents _instance;

	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action onRewardedVideoAdStartedEvent;
	public static event Action onRewardedVideoAdEndedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

	internal static void AvailabilityChanged(bool available)
	{
		onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
	}

	internal static void Play(IronSourcePlacement placement, float seconds)
	{
		if (_instance == null)
		{
			_instance = new GameObject("IronSourceEvents").AddComponent<IronSourceEvents>();
			DontDestroyOnLoad(_instance.gameObject);
		}
		_instance.StartCoroutine(_instance.Video(placement, seconds));
	}

	private IEnumerator Video(IronSourcePlacement placement, float seconds)
	{
		onRewardedVideoAdOpenedEvent?.Invoke();
		onRewardedVideoAdStartedEvent?.Invoke();
		yield return new WaitForSeconds(seconds);
		onRewardedVideoAdEndedEvent?.Invoke();
		onRewardedVideoAdRewardedEvent?.Invoke(placement);
		onRewardedVideoAdClosedEvent?.Invoke();
	}

	internal static void ShowFailed(IronSourceError error)
	{
		onRewardedVideoAdShowFailedEvent?.Invoke(error);
	}
}
