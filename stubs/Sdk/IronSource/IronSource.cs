// Stand-in for the IronSource ads SDK: no ad network here. Each call is logged; a rewarded video is loaded, as an ad service
// offers one, unless a test's own call sets StandInVideoAvailable to false. Shown, it plays to its end on the game's frames:
// opened and started, then, VideoSeconds later, ended, rewarded and closed, as the SDK reports them; unavailable, the show fails.
using UnityEngine;

public class IronSource
{
	private const string DefaultPlacement = "DefaultRewardedVideo";
	private const float VideoSeconds = 2f;
	private static bool _videoAvailable = true;
	private bool _initialized;

	public static IronSource Agent { get; } = new IronSource();

	public static bool StandInVideoAvailable
	{
		get { return _videoAvailable; }
		set
		{
			bool changed = _videoAvailable != value;
			_videoAvailable = value;
			if (changed && Agent._initialized)
				IronSourceEvents.AvailabilityChanged(value);
		}
	}

	public void init(string appKey, params string[] adUnits)
	{
		Log("init " + appKey + " " + string.Join(",", adUnits));
		_initialized = true;
		IronSourceEvents.AvailabilityChanged(_videoAvailable);
	}

	public void setUserId(string userId)
	{
		Log("setUserId " + userId);
	}

	public void validateIntegration()
	{
		Log("validateIntegration: stand-in, no ad networks");
	}

	public void onApplicationPause(bool isPaused)
	{
		Log("onApplicationPause " + isPaused);
	}

	public bool isRewardedVideoAvailable()
	{
		return _initialized && _videoAvailable;
	}

	public void showRewardedVideo()
	{
		showRewardedVideo(DefaultPlacement);
	}

	public void showRewardedVideo(string placementName)
	{
		Log("showRewardedVideo " + placementName + (isRewardedVideoAvailable() ? "" : ": no ad to show"));
		if (isRewardedVideoAvailable())
			IronSourceEvents.Play(new IronSourcePlacement(placementName, "Virtual Item", 1), VideoSeconds);
		else
			IronSourceEvents.ShowFailed(new IronSourceError(509, "Show Fail - No ads to show"));
	}

	public void showOfferwall()
	{
		Log("showOfferwall: no offerwall to show");
	}

	private static void Log(string message)
	{
		Debug.Log("[IronSource stand-in] " + message);
	}
}
