using System;

[Flags]
public enum HiddenStarsType
{
	None = 0
}
