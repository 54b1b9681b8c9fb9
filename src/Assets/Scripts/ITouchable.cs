public interface ITouchable
{
    void OnTouch();

    void OnRelease();
}
