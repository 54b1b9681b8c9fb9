using System.Collections;
using MideRel;

public class IslandMapPopup : Popup
{
	public IslandMap IslandMap;

	protected override void Awake()
	{
		base.Awake();
		IslandMap.OnClose += Close;
	}

	public override IEnumerator Show(bool disableInput, float showTime = -1)
	{
		IslandMap.DontShowPirateBar = false;
		return ShowMap(disableInput, showTime);
	}

	public IEnumerator ShowWithoutClaimMenu(bool disableInput, float showTime = -1)
	{
		IslandMap.DontShowPirateBar = true;
		return ShowMap(disableInput, showTime);
	}

	private IEnumerator ShowMap(bool disableInput, float showTime)
	{
		gameObject.SetActive(true);
		yield return StartCoroutine(base.Show(disableInput, showTime));
		yield return StartCoroutine(IslandMap.Show());
	}

	public void SetAllModals()
	{
		SetModals();
	}

	protected override void SetModals()
	{
		JellyServiceLocator.InputManager.SetRecursiveModal(IslandMap.gameObject);
	}

	protected override bool GotCloseEvent()
	{
		if (!IsOpen)
		{
			return false;
		}

		IslandMap.Close();
		return true;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		IslandMap.OnClose -= Close;
	}
}
