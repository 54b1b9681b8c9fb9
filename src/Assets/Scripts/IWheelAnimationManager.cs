public interface IWheelAnimationManager
{
	ShieldAnimation Shield { get; }

	bool IsPlaying();

	bool IsPlaying(WheelAnimationType animationType);

	void ShowWheelAnimation(WheelAnimationType animationType);
}
