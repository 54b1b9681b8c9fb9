using System;

public class NewsItem : INewsItem, IComparable
{
    public NewsType Type { get; set; }
    public SimplePlayer ByWhom { get; set; }
    public AttackNewsData AttackData { get; set; }
    public StealNewsData StealData { get; set; }
    public double SecondsAgo { get; set; }

    public int CompareTo(object other)
    {
        var item = other as INewsItem;
        return item == null ? -1 : SecondsAgo.CompareTo(item.SecondsAgo);
    }

    public override string ToString()
    {
        return string.Format("{0} by {1}, {2} seconds ago", Type, ByWhom == null ? null : ByWhom.Name, SecondsAgo);
    }
}
