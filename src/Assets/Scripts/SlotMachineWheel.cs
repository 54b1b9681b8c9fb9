using System.Collections;
using UnityEngine;

public class SlotMachineWheel : MonoBehaviour
{
	public enum WheelStateType
	{
		Stopped,
		Spinning,
		Stopping
	}

	private const string ICON_SPRITE_NAME_FORMAT = "slot_icon_{0}";
	private const string CAMPAIGN_ICON_SPRITE_NAME_FORMAT = "slot_icon_{0}_campaign";

	public tk2dSprite ResultIcon;
	public float StopTime = 0.5f;

	private WheelIconType _icon;
	private bool _isCampaign;

	public WheelStateType WheelState { get; private set; }

	public void StartSpinning()
	{
		WheelState = WheelStateType.Spinning;
	}

	public void StopSpinning(WheelIconType icon)
	{
		_icon = icon;
		WheelState = WheelStateType.Stopping;
		StartCoroutine(Stop());
	}

	public void SetCampaignTextrues(bool isCampaign)
	{
		_isCampaign = isCampaign;
		SetIconSprite();
	}

	private IEnumerator Stop()
	{
		yield return new WaitForSeconds(StopTime);
		SetIconSprite();
		WheelState = WheelStateType.Stopped;
	}

	private void SetIconSprite()
	{
		ResultIcon.SetSprite(string.Format(_isCampaign ? CAMPAIGN_ICON_SPRITE_NAME_FORMAT : ICON_SPRITE_NAME_FORMAT, _icon));
	}
}
