using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using MideRel.Extensions;
using System;
using UnityEngine;

public class NewsManager : JellySingleton<NewsManager, NewsManager>
{
    public event Action Initialized;

    public override void Init()
    {
    }

    public int UnreadNewsCount { get; private set; }

    public INewsItem[] SortedNews { get; private set; }

    public int AmountUnread { get; private set; }

    public bool ReceivedWhilePlaying { get; private set; }

    public double TimeSinceLastRead { get; private set; }

    public bool IsInit { get; private set; }

    const float NEWS_ON_LOGIN_THRESHOLD_SECONDS = 5;

    public void Start()
    {
        JellyServiceLocator.CkmClient.OnServerResponse += OnServerResponse;

        IsInit = false;
    }

    /// <summary>
    /// All the news items that were unread will not be marked as read, but the modal was seen so they will no longer count towards the amount unread
    /// </summary>
    public void MarkAllNewsAsRead()
    {
        SaveManager.SetLastReadNewsDateTime();
        UnreadNewsCount = 0;
    }

    /// <summary>
    /// This is the effective date when all all news was seen as a whole, but all news item types are not marked as read!
    /// </summary>
    public DateTime GetLastNewsDateTime()
    {
        return SaveManager.GetLastReadNews();
    }

    public double GetSecondsSinceLastNewsRead()
    {
        return (DateTime.Now - GetLastNewsDateTime()).TotalSeconds;
    }

    private void OnServerResponse(BaseServerResponse baseServerResponse)
    {
        if (!this || !gameObject)
        {
            return;
        }

        var news = baseServerResponse.News;

        if (news == null || news.Length == 0)
        {
            return;
        }

        ProcessNews(news, true);
    }

    public void ProcessNews(INewsItem[] news, bool receivedWhilePlaying = false)
    {
        if (news == null)
        {
            JellyServiceLocator.GameplayEventBus.ReportNewsAmountChanged(0);
            return;
        }

        int amountUnread = 0;

        INewsItem[] sortedNews = new INewsItem[news.Length];
        news.CopyTo(sortedNews, 0);
        Array.Sort(sortedNews);

        double secondsSinceLastNewsRead = GetSecondsSinceLastNewsRead();

        // Count unread news
        foreach (INewsItem newsItem in sortedNews)
        {
            bool wasReceivedDuringNewsCutoff = secondsSinceLastNewsRead <= newsItem.SecondsAgo + NEWS_ON_LOGIN_THRESHOLD_SECONDS;

            bool shouldShowNews = receivedWhilePlaying || !wasReceivedDuringNewsCutoff;

            if (shouldShowNews)
            {
                amountUnread++;
                UnreadNewsCount++;
            }
        }

        if (receivedWhilePlaying)
        {
            MarkAllNewsAsRead();
        }

        IsInit = true;
        SortedNews = sortedNews;
        AmountUnread = amountUnread;
        ReceivedWhilePlaying = receivedWhilePlaying;
        TimeSinceLastRead = secondsSinceLastNewsRead;

        this.Initialized.SafeInvoke();
    }

    protected override void OnDestroy()
    {
        Initialized = null;
    }
}
