public interface IListItemContainer
{
    void ScrollRelease();

    void UpdateScroll(float deltaY, bool cancelVelocity);
}
