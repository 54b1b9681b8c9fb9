using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractActionPopup : MonoBehaviour
{
    [SerializeField]
    protected Text _messageText;

    public void Show(string message)
    {
        _messageText.text = message;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
