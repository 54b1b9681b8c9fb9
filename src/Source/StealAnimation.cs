/*
 * WheelAnimation variant with a configurable web scale.
 */
using UnityEngine;

public class StealAnimation : WheelAnimation
{
	public Vector3 WebScale = new Vector3(1.2f, 1.2f, 1.2f);

	protected override void Start()
	{
		base.Start();
	}
}
