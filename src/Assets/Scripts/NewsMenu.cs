using System.Collections;

public class NewsMenu : JellySingleton<NewsMenu, NewsMenu>, ITopMenuContentLegacy
{
    public string Title = "NEWS";

    public override void Init()
    {
    }

    public IEnumerator Show()
    {
        yield return StartCoroutine(TopMenu.Instance.Show(this, gameObject, true, Title));
    }

    public void Reset()
    {
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
