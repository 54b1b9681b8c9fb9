public interface ITopMenuContentLegacy
{
    void Reset();

    void Hide();
}
