using System.Collections;

public class NextIslandMapPopup : Popup
{
	public NextIslandMap NextIslandMap;

	public IEnumerator Show()
	{
		gameObject.SetActive(true);
		yield return StartCoroutine(Show(true));
		NextIslandMap.Unfold();
	}

	public void Lower()
	{
		NextIslandMap.Lower();
	}

	public override void Close()
	{
		base.Close();
		Destroy(gameObject);
	}

	protected override bool GotCloseEvent()
	{
		return IsOpen;
	}
}
