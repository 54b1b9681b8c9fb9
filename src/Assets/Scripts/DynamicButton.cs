using UnityEngine;

public class DynamicButton : MonoBehaviour
{
    public enum ButtonColor
    {
        RedShadowless,
        GreenShadowless
    }

    public exSpriteFont Text;
    public tk2dSprite Background;

    private Vector3 _initialScale = Vector3.one;

    private void Awake()
    {
        _initialScale = transform.localScale;
    }

    public void Initialize()
    {
        transform.localScale = _initialScale;
        gameObject.SetActive(true);
    }

    public void ChangeVisual(string text, ButtonColor color, bool isDisabled, Vector2 textScale)
    {
        Text.text = text;
        Text.scale = textScale;
        Text.Commit();
        Background.SetSprite(color.ToString());

        Collider buttonCollider = GetComponent<Collider>();
        if (buttonCollider != null)
        {
            buttonCollider.enabled = !isDisabled;
        }
    }
}
