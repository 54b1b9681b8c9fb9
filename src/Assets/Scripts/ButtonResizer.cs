/// <summary>
/// Removes this component from its GameObject as soon as Unity calls Awake on it.
/// </summary>
public class ButtonResizer : UnityEngine.MonoBehaviour
{
    public DynamicButton Button;
    public UnityEngine.Vector3 MiddleScale;
    public ButtonResizer()
    {
        return;
    }

    private void Awake()
    {
        UnityEngine.Object.Destroy(this);
        return;
    }
}
