using System.Collections;
using MideRel;
using UnityEngine;
using UnityEngine.UI;

public class NewsMenu : JellySingleton<NewsMenu, NewsMenu>, ITopMenuContentLegacy
{
    public string Title = "NEWS";
    public UnityEngine.UI.Button NewsItemPrefab;

    public override void Init()
    {
    }

    /// <summary>Lists what other players did to the player, newest first (the server's order); a touch on an entry shows
    /// that player's island.</summary>
    public IEnumerator Show()
    {
        gameObject.SetActive(true);
        Reset();
        INewsItem[] news = NewsManager.Instance.SortedNews ?? new INewsItem[0];
        for (int i = 0; i < news.Length; i++)
        {
            INewsItem item = news[i];
            int newsIndex = i + 1;
            UnityEngine.UI.Button entry = Instantiate(NewsItemPrefab, transform);
            entry.name = "News" + newsIndex;
            entry.GetComponent<Text>().text = Describe(item);
            entry.gameObject.SetActive(true);
            entry.onClick.AddListener(() => JellyServiceLocator.OtherPlayerIslandManager.ShowIslandT(item.ByWhom, newsIndex));
        }
        NewsManager.Instance.MarkAllNewsAsRead();
        yield return StartCoroutine(TopMenu.Instance.Show(this, gameObject, true, Title));
    }

    private static string Describe(INewsItem item)
    {
        switch (item.Type)
        {
            case NewsType.Attack:
                return string.Format("{0} attacked your {1}: {2}", item.ByWhom.Name, item.AttackData.AttackedItem, item.AttackData.Result);
            case NewsType.Steal:
                return string.Format("{0} raided {1:N0}", item.ByWhom.Name, item.StealData.StolenAmount);
            default:
                return item.ByWhom.Name;
        }
    }

    public void Reset()
    {
        foreach (Transform entry in transform)
        {
            Destroy(entry.gameObject);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
