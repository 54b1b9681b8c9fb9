// Stand-in for the IronSource ads SDK: the rewarded-video events the project subscribes to, raised by IronSource.Agent.
using System;

public static class IronSourceEvents
{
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

	internal static void Played(IronSourcePlacement placement)
	{
		onRewardedVideoAdOpenedEvent?.Invoke();
		onRewardedVideoAdStartedEvent?.Invoke();
		onRewardedVideoAdEndedEvent?.Invoke();
		onRewardedVideoAdRewardedEvent?.Invoke(placement);
		onRewardedVideoAdClosedEvent?.Invoke();
	}

	internal static void ShowFailed(IronSourceError error)
	{
		onRewardedVideoAdShowFailedEvent?.Invoke(error);
	}
}
