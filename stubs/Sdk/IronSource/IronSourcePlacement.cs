// Stand-in for the IronSource ads SDK: a rewarded-video placement and its reward.
public class IronSourcePlacement
{
	private readonly string _placementName;
	private readonly string _rewardName;
	private readonly int _rewardAmount;

	public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
	{
		_placementName = placementName;
		_rewardName = rewardName;
		_rewardAmount = rewardAmount;
	}

	public override string ToString()
	{
		return _placementName + " : " + _rewardName + " : " + _rewardAmount;
	}
}
