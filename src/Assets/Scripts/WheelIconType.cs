public enum WheelIconType
{
	Coin,
	Compass,
	Diamond,
	Palapa,
	Anchor,
	Parrot,
	One,
	Two
}
