public interface IActionPopupManager
{
    void Show(BaseActionPopupData data);

    void Hide();
}
