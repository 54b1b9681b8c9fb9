// Stand-in for the Facebook SDK's Android extension: logs the switch it is asked to make.
using UnityEngine;

public static class FBExtention
{
	public static void SetFastSwitch(bool enabled)
	{
		Debug.Log("[Facebook stand-in] SetFastSwitch " + enabled);
	}
}
