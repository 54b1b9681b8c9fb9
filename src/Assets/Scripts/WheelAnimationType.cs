public enum WheelAnimationType
{
	Spins,
	Shield,
	Steal
}
