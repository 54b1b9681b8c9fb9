using System.Collections;

public class StealMenu : JellySingleton<StealMenu, StealMenu>, ITopMenuContentLegacy
{
    public string Title = "STEAL";

    public override void Init()
    {
    }

    public IEnumerator Show()
    {
        gameObject.SetActive(true);
        yield return StartCoroutine(TopMenu.Instance.Show(this, null, false, Title, true));
    }

    public void Reset()
    {
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
