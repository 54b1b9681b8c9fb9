public interface INewsItem
{
    NewsType Type { get; }
    SimplePlayer ByWhom { get; }
    AttackNewsData AttackData { get; }
    StealNewsData StealData { get; }
    double SecondsAgo { get; }
}
