using System;
using MideRel.Extensions;

public class RepairButton : UIButton
{
	public event Action PressedRepairButton;

	public override void OnRelease()
	{
		bool wasPressed = IsPressed;
		base.OnRelease();
		if (wasPressed)
		{
			PressedRepairButton.SafeInvoke();
		}
	}
}
