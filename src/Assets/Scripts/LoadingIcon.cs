using TMPro;
using UnityEngine;

public class LoadingIcon : JellySingleton<LoadingIcon, LoadingIcon>
{
    public TextMeshPro PercentText;

    private Transform _defaultParent;
    private Vector3 _defaultPosition;

    public override void Init()
    {
        _defaultParent = transform.parent;
        _defaultPosition = transform.position;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        Show(_defaultPosition, true, _defaultParent);
    }

    public void Show(Vector3 position, bool showPercent = true, Transform parent = null)
    {
        transform.parent = parent != null ? parent : _defaultParent;
        transform.position = position;
        PercentText.text = string.Empty;
        PercentText.gameObject.SetActive(showPercent);
        gameObject.SetActive(true);
    }

    public void ShowPercent(float progress)
    {
        PercentText.gameObject.SetActive(true);
        PercentText.text = Mathf.RoundToInt(Mathf.Clamp01(progress) * 100f) + "%";
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
